/*
 * Turns blocks of profiler lines from a log stream into IPSample objects. Filter passes each
 * record's content to the current state function. While waiting, lines pass through untouched
 * until the start marker opens a sample. From then on every line is consumed: it is split at the
 * first '>' into a name and a value, and the matching entry in parsers fills one field of the
 * sample. The stop marker raises SampleReadyEvent with the sample and the timestamp of the closing
 * record, then returns to waiting. Lines that fail to parse raise UnknownParameterEvent.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using Ula.Adb;

namespace Ula.Unity
{
    public class IPSampleFilter
    {
        /// <summary>
        /// Both markers are compared with the whole line content using ==, so any extra leading or
        /// trailing text stops them from matching.
        /// </summary>
        static private readonly
        string startStr = "Android Unity internal profiler stats:"
            , stopStr = "----------------------------------------"
            ;
        /// <summary>
        /// Only the first '&gt;' splits a line, because Split is called with a limit of 2; any
        /// later '&gt;' stays in the value text.
        /// </summary>
        static private readonly char[]
        statNameSeparator =
        {
            '>'
        };

        /// <summary>
        /// Receives the sample being filled and the text after the name, and returns false when
        /// that text does not match, which the caller reports as an unknown parameter.
        /// </summary>
        private delegate bool Parser( IPSample sample, string original );

        /// <summary>
        /// Keys must equal the text before '&gt;' exactly, including spaces and '#'. Each entry
        /// pairs one of the five parse routines with a setter that stores the result in one field
        /// of the sample.
        /// </summary>
        static private Dictionary<string, Parser>
        parsers = new Dictionary<string, Parser>
        {
              { "cpu-player"     , ( sample, original ) => ParseStat( original, ( stat ) => { sample.cpu_player    = stat; } ) }
            , { "cpu-ogles-drv"  , ( sample, original ) => ParseStat( original, ( stat ) => { sample.cpu_ogles_drv = stat; } ) }
            , { "cpu-waits-gpu"  , ( sample, original ) => ParseStat( original, ( stat ) => { sample.cpu_waits_gpu = stat; } ) }
            , { "msaa-resolve"   , ( sample, original ) => ParseStat( original, ( stat ) => { sample.msaa_resolve  = stat; } ) }
            , { "cpu-present"    , ( sample, original ) => ParseStat( original, ( stat ) => { sample.cpu_present   = stat; } ) }
            , { "frametime"      , ( sample, original ) => ParseStat( original, ( stat ) => { sample.frametime     = stat; } ) }

            , { "draw-call #"  , ( sample, original ) => ParseStatBatched( original, ( stat ) => { sample.draw_call  = stat; } ) }
            , { "tris #"       , ( sample, original ) => ParseStatBatched( original, ( stat ) => { sample.tris       = stat; } ) }
            , { "verts #"      , ( sample, original ) => ParseStatBatched( original, ( stat ) => { sample.verts      = stat; } ) }
            , { "player-detail", ( sample, original ) => ParsePlayerDetail( original, ( stat ) => { sample.player_detail = stat; } ) }
            , { "mono-scripts" , ( sample, original ) => ParseMonoScripts( original, ( stat ) => { sample.mono_scripts = stat; } ) }
            , { "mono-memory"  , ( sample, original ) => ParseMonoMemory( original, ( stat ) => { sample.mono_memory  = stat; } ) }
        };

        /// <summary>
        /// A fixed culture keeps number parsing independent of the machine's locale settings.
        /// </summary>
        static private readonly CultureInfo culture = CultureInfo.CreateSpecificCulture( "en-EN" );
        /// <summary>
        /// Each number needs at least two digits because of \d+\.?\d+, so 12 or 1.5 match but a
        /// lone 5 does not; the leading .* with Singleline lets the fields start anywhere in the
        /// value text.
        /// </summary>
        static private readonly Regex StatRegex = new Regex( ".*min:\\s*(-?\\d+\\.?\\d+)\\s*max:\\s*(-?\\d+\\.?\\d+)\\s*avg:\\s*(-?\\d+\\.?\\d+)"
                                                           , RegexOptions.Compiled | RegexOptions.Singleline );
        /// <summary>
        /// Batched counters are unsigned integers followed by a '| batched:' part, e.g. 'min: 10
        /// max: 20 avg: 15 | batched: 3' captures 10, 20, 15 and 3.
        /// </summary>
        static private readonly Regex StatBatchedRegex = new Regex( ".*min:\\s*(\\d+)\\s*max:\\s*(\\d+)\\s*avg:\\s*(\\d+)\\s*\\|\\s*batched:\\s*(\\d+)"
                                                                  , RegexOptions.Compiled | RegexOptions.Singleline );
        /// <summary>
        /// The colon after culling is optional; the last two groups are the integers on either side
        /// of '..' in fixed-update-count.
        /// </summary>
        static private readonly Regex PlayerDetailRegex = new Regex( ".*physx:\\s*(\\d+\\.?\\d+)\\s*animation:\\s*(\\d+\\.?\\d+)\\s*culling:?\\s*(\\d+\\.?\\d+)\\s*skinning:\\s*(\\d+\\.?\\d+)\\s*batching:\\s*(\\d+\\.?\\d+)\\s*render:\\s*(\\d+\\.?\\d+)\\s*fixed-update-count:\\s*(\\d+)\\s*\\.\\.\\s*(\\d+)"
                                                                   , RegexOptions.Compiled | RegexOptions.Singleline );
        static private readonly Regex MonoScriptsRegex = new Regex( ".*update:\\s*(\\d+\\.?\\d+)\\s*fixedUpdate:\\s*(\\d+\\.?\\d+)\\s*coroutines:\\s*(\\d+\\.?\\d+)"
                                                                  , RegexOptions.Compiled | RegexOptions.Singleline );
        /// <summary>
        /// Heap sizes and the collection count are integers, and only the duration may be
        /// fractional.
        /// </summary>
        static private readonly Regex MonoMemoryRegex = new Regex( ".*used heap:\\s*(\\d+)\\s*allocated heap:\\s*(\\d+)\\s*max number of collections:\\s*(\\d+)\\s*collection total duration:\\s*(\\d+\\.?\\d+)"
                                                                 , RegexOptions.Compiled | RegexOptions.Singleline );

        /// <summary>
        /// Holds whichever of the two lambdas is active; Filter calls it once per record, and Reset
        /// points it back to waitNewSample.
        /// </summary>
        private Func<string, string> state
            , waitNewSample
            , readSample;

        public delegate void SampleReady( IPSample sample, DateTime dt );

        public event SampleReady SampleReadyEvent = delegate { };
        public event Action<string> UnknownParameterEvent = delegate { };

        /// <summary>
        /// Set by Filter before the state runs, so SampleReadyEvent receives the timestamp of the
        /// record holding the stop marker.
        /// </summary>
        private DateTime currDT;

        public IPSampleFilter()
        {
            // Shared by both state lambdas through closure capture, so the sample survives across
            // Filter calls.
            IPSample sample = null;

            waitNewSample = ( s ) => {
                if( startStr == s )
                {
                    sample = new IPSample();
                    // Returning null here and in readSample tells Filter to drop the record from
                    // its output.
                    state = readSample;
                    return null;
                }
                return s;
            };

            readSample = ( s ) => {
                if( stopStr == s )
                {
                    if( sample != null )
                        OnSampleReadyEvent( sample );
                    Reset();
                }
                else if( startStr == s )
                {
                    // A second start marker before the stop discards the partial sample and begins
                    // a fresh one.
                    sample = new IPSample();
                }
                else
                {
                    var a = s.Split( statNameSeparator, 2 );
                    // A line without '>', or with nothing before it, ends the block without
                    // raising SampleReadyEvent, and that line is swallowed as well.
                    if( 2 == a.Length && a[ 0 ].Length > 0 )
                    {
                        // A name missing from parsers and a value its parser rejects are both
                        // reported with the whole line, and the block keeps going.
                        if( !Parse( ref sample, a[ 0 ], a[ 1 ] ) )
                            UnknownParameterEvent( s );
                    }
                    else
                    {
                        Reset();
                    }
                }
                return null;
            };

            // Starts in the waiting state, so lines before the first start marker pass through.
            Reset();
        }

        private void OnSampleReadyEvent( IPSample sample )
        {
            SampleReadyEvent( sample, currDT );
        }

        public LogRecord Filter( LogRecord parsed )
        {
            currDT = parsed.datetime;

            // A record with no content drops any unfinished block, and its sample is never raised.
            if( parsed.content == null )
            {
                Reset();
                return null;
            }

            parsed.content = state( parsed.content );

            // Consumed lines come back as null so callers can skip them; other records return with
            // their content unchanged.
            if( parsed.content == null )
                return null;

            return parsed;
        }

        private void Reset()
        {
            state = waitNewSample;
        }

        static private bool Parse( ref IPSample sample, string name, string original )
        {
            Parser p;
            // An unknown name short-circuits to false without calling any parser.
            return parsers.TryGetValue( name, out p ) && p( sample, original );
        }

        static private double ParseDouble( string str )
        {
            return Double.Parse( str, NumberStyles.Float, culture );
        }

        static private bool ParseStat( string original, Action<IPSample.Stat> put )
        {
            var m = StatRegex.Match( original );
            // Groups.Count includes group 0 plus the three captures, so a successful match gives
            // 4.
            if( !m.Success || 4 != m.Groups.Count )
                return false;

            // All values are parsed while the object is built, before put runs, so any parse
            // exception turns into false and leaves the sample field unchanged.
            try
            {
                put( new IPSample.Stat
                {
                    min = ParseDouble( m.Groups[ 1 ].Value ),
                    max = ParseDouble( m.Groups[ 2 ].Value ),
                    avg = ParseDouble( m.Groups[ 3 ].Value )
                } );
            }
            catch
            {
                return false;
            }

            return true;
        }

        static private bool ParseStatBatched( string original, Action<IPSample.StatBatched> put )
        {
            var m = StatBatchedRegex.Match( original );
            if( !m.Success || 5 != m.Groups.Count )
                return false;

            try
            {
                // Int32.Parse throws on values above Int32.MaxValue, e.g. 3000000000, and the
                // catch turns that into false.
                put( new IPSample.StatBatched
                {
                    min = Int32.Parse( m.Groups[ 1 ].Value ),
                    max = Int32.Parse( m.Groups[ 2 ].Value ),
                    avg = Int32.Parse( m.Groups[ 3 ].Value ),
                    batched = Int32.Parse( m.Groups[ 4 ].Value )
                } );
            }
            catch
            {
                return false;
            }

            return true;
        }

        static private bool ParsePlayerDetail( string original, Action<IPSample.PlayerDetail> put )
        {
            var m = PlayerDetailRegex.Match( original );
            if( !m.Success || 9 != m.Groups.Count )
                return false;

            try
            {
                put( new IPSample.PlayerDetail
                {
                    physx                   = ParseDouble( m.Groups[ 1 ].Value ),
                    animation               = ParseDouble( m.Groups[ 2 ].Value ),
                    culling                 = ParseDouble( m.Groups[ 3 ].Value ),
                    skinning                = ParseDouble( m.Groups[ 4 ].Value ),
                    batching                = ParseDouble( m.Groups[ 5 ].Value ),
                    render                  = ParseDouble( m.Groups[ 6 ].Value ),
                    fixed_update_count_min  = Int32.Parse( m.Groups[ 7 ].Value ),
                    fixed_update_count_max  = Int32.Parse( m.Groups[ 8 ].Value )
                } );
            }
            catch
            {
                return false;
            }

            return true;
        }

        static private bool ParseMonoScripts( string original, Action<IPSample.MonoScripts> put )
        {
            var m = MonoScriptsRegex.Match( original );
            if( !m.Success || 4 != m.Groups.Count )
                return false;

            try
            {
                put( new IPSample.MonoScripts
                {
                    update      = ParseDouble( m.Groups[ 1 ].Value ),
                    fixedUpdate = ParseDouble( m.Groups[ 2 ].Value ),
                    coroutines  = ParseDouble( m.Groups[ 3 ].Value )
                } );
            }
            catch
            {
                return false;
            }

            return true;
        }

        static private bool ParseMonoMemory( string original, Action<IPSample.MonoMemory> put )
        {
            var m = MonoMemoryRegex.Match( original );
            if( !m.Success || 5 != m.Groups.Count )
                return false;

            try
            {
                put( new IPSample.MonoMemory
                {
                    used_heap                   = Int32.Parse( m.Groups[ 1 ].Value ),
                    allocated_heap              = Int32.Parse( m.Groups[ 2 ].Value ),
                    max_number_of_collections   = Int32.Parse( m.Groups[ 3 ].Value ),
                    collection_total_duration   = ParseDouble( m.Groups[ 4 ].Value )
                } );
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
