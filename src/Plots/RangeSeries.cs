using System;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Series;
using Ula.OP;
using Ula.Unity;

namespace Ula.Plots
{
   /// <summary>
   /// The range of a value in each sample, as a vertical segment from min to max.
   /// </summary>
   public class RangeSeries : PlotSeries, IPlotIPSampleSeries
   {
      public struct Range
      {
         public double min, max;

         public Range(double min, double max)
         {
            this.min = min;
            this.max = max;
         }
      }

      private readonly Func<IPSample, Range> getter;
      private readonly int min, max;
      private IList<DataPoint> mins, maxs;

      public RangeSeries(string key, string title, Func<IPSample, Range> getter, OxyColor color, IAllocator allocator, string trackerFormat)
         : base(key, allocator)
      {
         this.getter = getter;
         min = Allocate(points => mins = points);
         max = Allocate(points => maxs = points);
         Draw(new HighLowSeries { Title = title, Color = color, TrackerFormatString = trackerFormat, ItemsSource = Segments(), Mapping = item => (HighLowItem)item });
      }

      /// <summary>
      /// Read anew at each update, so it always shows the lists that the allocator handed last.
      /// </summary>
      private IEnumerable<HighLowItem> Segments()
      {
         for (int i = 0; i < mins.Count; i++)
            yield return new HighLowItem(mins[i].X, maxs[i].Y, mins[i].Y);
      }

      public void Add(int idx, IPSample sample)
      {
         var range = getter(sample);
         Add(min, idx, range.min);
         Add(max, idx, range.max);
      }
   }
}
