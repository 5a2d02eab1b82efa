// Stand-in for the Meta.Numerics statistics package, which no registry here serves: only the
// members that Ula calls, with the arithmetic handed on to MathNet.Numerics.
using System;
using System.Collections.Generic;
using MathStatistics = MathNet.Numerics.Statistics.Statistics;

namespace Meta.Numerics.Statistics
{
    public struct Interval
    {
        public Interval( double leftEndpoint, double rightEndpoint )
        {
            LeftEndpoint = leftEndpoint;
            RightEndpoint = rightEndpoint;
        }

        public double LeftEndpoint { get; private set; }
        public double RightEndpoint { get; private set; }
    }

    public class Sample
    {
        private readonly List<double> values;

        public Sample()
            : this( new List<double>() )
        { }

        internal Sample( List<double> values )
        {
            this.values = values;
        }

        public void Add( double value )
        {
            values.Add( value );
        }

        public void Clear()
        {
            values.Clear();
        }

        public int Count
        {
            get { return values.Count; }
        }

        public double Mean
        {
            get { return MathStatistics.Mean( Values( 1 ) ); }
        }

        public double StandardDeviation
        {
            get { return MathStatistics.StandardDeviation( Values( 2 ) ); }
        }

        public double Minimum
        {
            get { return MathStatistics.Minimum( Values( 1 ) ); }
        }

        public double Maximum
        {
            get { return MathStatistics.Maximum( Values( 1 ) ); }
        }

        public Interval InterquartileRange
        {
            get
            {
                var data = Values( 1 );
                return new Interval( MathStatistics.LowerQuartile( data ), MathStatistics.UpperQuartile( data ) );
            }
        }

        private List<double> Values( int least )
        {
            if( values.Count < least )
                throw new InvalidOperationException( "The sample holds fewer than " + least + " values." );
            return values;
        }
    }
}
