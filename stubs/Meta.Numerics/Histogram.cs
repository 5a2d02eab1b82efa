// Stand-in for the Meta.Numerics statistics package, which no registry here serves: only the
// members that Ula calls.
using System.Collections;
using System.Collections.Generic;

namespace Meta.Numerics.Statistics
{
    public class HistogramBin
    {
        internal HistogramBin( Interval range )
        {
            Range = range;
        }

        public Interval Range { get; private set; }
        public int Count { get; internal set; }
    }

    public class HistogramBinsCollection : IEnumerable<HistogramBin>
    {
        internal readonly List<HistogramBin> bins = new List<HistogramBin>();

        public IEnumerator<HistogramBin> GetEnumerator()
        {
            return bins.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Histogram
    {
        public Histogram( IList<double> borders )
        {
            Bins = new HistogramBinsCollection();
            for( int i = 1; i < borders.Count; i++ )
                Bins.bins.Add( new HistogramBin( new Interval( borders[ i - 1 ], borders[ i ] ) ) );
        }

        public HistogramBinsCollection Bins { get; private set; }

        public void Add( double value )
        {
            foreach( var bin in Bins )
                if( bin.Range.LeftEndpoint <= value && value < bin.Range.RightEndpoint )
                    bin.Count++;
        }

        public void Clear()
        {
            foreach( var bin in Bins )
                bin.Count = 0;
        }
    }
}
