// Stand-in for the Meta.Numerics statistics package, which no registry here serves: only the
// members that Ula calls, with the arithmetic handed on to MathNet.Numerics.
using System;
using System.Collections.Generic;
using MathNet.Numerics.Statistics;

namespace Meta.Numerics.Statistics
{
    public class TestResult
    {
        public TestResult( double statistic )
        {
            Statistic = statistic;
        }

        public double Statistic { get; private set; }
    }

    public class BivariateSample
    {
        private const int leastPairs = 3;
        private readonly List<double> x = new List<double>(), y = new List<double>();

        public void Add( double xValue, double yValue )
        {
            x.Add( xValue );
            y.Add( yValue );
        }

        public void Clear()
        {
            x.Clear();
            y.Clear();
        }

        public int Count
        {
            get { return x.Count; }
        }

        public Sample Y
        {
            get { return new Sample( y ); }
        }

        public TestResult PearsonRTest()
        {
            return new TestResult( Correlation.Pearson( Pairs( x ), y ) );
        }

        public TestResult SpearmanRhoTest()
        {
            return new TestResult( Correlation.Spearman( Pairs( x ), y ) );
        }

        private List<double> Pairs( List<double> values )
        {
            if( Count < leastPairs )
                throw new InvalidOperationException( "A correlation test needs at least " + leastPairs + " pairs." );
            return values;
        }
    }
}
