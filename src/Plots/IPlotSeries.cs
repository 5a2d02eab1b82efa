using OxyPlot;

namespace Ula.Plots
{
   public interface IPlotSeries
   {
      /// <summary>
      /// Series of one key are drawn on one plot.
      /// </summary>
      string Key { get; }
      void AddTo(PlotModel model);
      void Clear();
   }

   public interface IPlotValueSeries : IPlotSeries
   {
      void Add(int idx, double value);
   }

   public interface IPlotIPSampleSeries : IPlotSeries
   {
      /// <summary>
      /// Adds a profiler sample at index idx.
      /// </summary>
      void Add(int idx, Unity.IPSample sample);
   }
}
