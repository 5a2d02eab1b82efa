using System;
using OxyPlot;
using Ula.OP;
using Ula.Unity;

namespace Ula.Plots
{
   /// <summary>
   /// The avg of a batched stat of each sample, and its batched count as a dashed line of the
   /// same colour.
   /// </summary>
   public class StatBatchedSeries : PlotSeries, IPlotIPSampleSeries
   {
      private readonly Func<IPSample, IPSample.StatBatched> getter;
      private readonly int avg, batched;

      public StatBatchedSeries(string key, string title, Func<IPSample, IPSample.StatBatched> getter, OxyColor color, IAllocator allocator)
         : base(key, allocator)
      {
         this.getter = getter;
         avg = Line(title, color, LineStyle.Solid, null);
         batched = Line(title + " batched", color, LineStyle.Dash, null);
      }

      public void Add(int idx, IPSample sample)
      {
         var stat = getter(sample);
         Add(avg, idx, stat.avg);
         Add(batched, idx, stat.batched);
      }
   }
}
