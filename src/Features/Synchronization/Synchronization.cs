using System;
using System.Collections.Generic;

namespace Ula.Features.Synchronization
{
    /// <summary>
    /// Synchronizes samples and lines with infinite queue
    /// </summary>
    public class Synchronizator
    {
        /// <summary>
        /// Returned when indexer cant make sync
        /// </summary>
        public const int invalidIdx = -1;
        /// <summary>
        /// Returned when coundnt make sync
        /// </summary>
        public static readonly IList<int> invalidList = new List<int>();
    }

    /// <summary>
    /// Matches samples and log lines by time. Lines are held in a queue until a sample claims them
    /// or they age out.
    /// </summary>
    public class UnlimitedSynchronizator : Synchronizator, SamplesLinesSync.ISynchronizator
    {
        /// <summary>
        /// Inits synchronizator with 10 sec sync-age
        /// </summary>
        public UnlimitedSynchronizator()
            : this( defaultMaxAge )
        { }
        /// <summary>
        /// Inits synchronizator. maxAgeInSeconds defines length of sync-queue
        /// </summary>
        public UnlimitedSynchronizator( int maxAgeInSeconds )
        {
            maxAge = new TimeSpan( 0, 0, maxAgeInSeconds );
        }

        /// Get indexes for sample

        /// <summary>
        /// Gets next sample index for specified datetime
        /// </summary>
        public int NextSampleIdx( DateTime dt )
        {
            // Indexes advance even for MinValue timestamps, so such items get an index but are
            // never matched.
            if( IsValid( dt ) )
                Sync(sampleIdx, dt);
            return sampleIdx++;
        }
        /// <summary>
        /// Gets next line index for specified datetime
        /// </summary>
        public int NextLineIdx( DateTime dt )
        {
            if( IsValid( dt ) )
                AddLine(lineIdx, dt);
            return lineIdx++;
        }

        /// Synchronize

        /// <summary>
        /// Searches for synchronized lines for specified sample index
        /// </summary>
        public IList<int> LineIdx( int sampleIdx )
        {
            if( sample2line.ContainsKey( sampleIdx ) )
                return sample2line[ sampleIdx ];
            return invalidList;
        }
        /// <summary>
        /// Searches for synchronized sample for specified line index
        /// </summary>
        public int SampleIdx( int lineIdx )
        {
            if( line2sample.ContainsKey( lineIdx ) )
                return line2sample[ lineIdx ];
            return invalidIdx;
        }

        private static bool IsValid( DateTime dt )
        {
            return dt != DateTime.MinValue;
        }
        private void AddLine( int idx, DateTime dt )
        {
            lines.Enqueue( new Tuple<int, DateTime>( idx, dt ) );
            ClearAgedLines( dt );
        }
        private void ClearAgedLines( DateTime newest )
        {
            // Example: with maxAge of 10 s and a newest line at 12:00:30, lines older than
            // 12:00:20 are discarded unmatched.
            while( lines.Count > 0 && lines.Peek().Item2 < newest - maxAge )
                lines.Dequeue();
        }
        private void Sync( int sampleIdx, DateTime sampleDT )
        {
            // кладем в словарь те строки, которые младше чем сэмпл, ровно настолько, чтобы последняя строка 
            // была в пределах 1 с
            while( lines.Count > 0 && lines.Peek().Item2 <= sampleDT )
            {
                var line = lines.Dequeue();
                if( line.Item2 >= sampleDT - sampleSpan )
                    Sync( sampleIdx, line.Item1 );
            }
        }
        private void Sync( int sampleIdx, int lineIdx )
        {
            if( !sample2line.ContainsKey( sampleIdx ) )
                sample2line[ sampleIdx ] = new List<int>();
            sample2line[ sampleIdx ].Add( lineIdx );
            line2sample[ lineIdx ] = sampleIdx;
        }

        /// <summary>
        /// With a line index given, only that link is removed while other links remain; otherwise
        /// the whole sample entry goes. line2sample is not touched here.
        /// </summary>
        protected void RemoveSample( int idx, int lineIdx = -1 )
        {
            if( -1 != lineIdx && sample2line.ContainsKey( idx ) && sample2line[ idx ].Count > 1 )
                sample2line[ idx ].Remove( lineIdx );
            else
                sample2line.Remove( idx );
        }

        protected void RemoveLine( int idx )
        {
            line2sample.Remove( idx );
        }

        private const int defaultMaxAge = 10, initMapCapacity = 1000;
        private int sampleIdx, lineIdx;
        private TimeSpan maxAge;
        private Queue<Tuple<int, DateTime>> lines = new Queue<Tuple<int, DateTime>>();
        private Dictionary<int, List<int>> sample2line = new Dictionary<int, List<int>>( initMapCapacity );
        private Dictionary<int, int> line2sample = new Dictionary<int, int>( initMapCapacity );
        private TimeSpan sampleSpan = new TimeSpan( 0, 0, 1 );
    }
}
