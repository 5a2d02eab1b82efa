/*
 * Three line series, each drawing from one point list taken through PlotSeries.Line. ValueSeries
 * plots the numbers it is given, ParameterSeries reads one number from each IPSample, and
 * StatSeries reads the avg of one Stat.
 */
using System;
using OxyPlot;
using Ula.OP;
using Ula.Unity;

namespace Ula.Plots
{
   /// <summary>
   /// The values given to Add, as one line.
   /// </summary>
   public class ValueSeries : PlotSeries, IPlotValueSeries
   {
      private readonly int values;

      public ValueSeries(string key, string title, OxyColor color, IAllocator allocator, LineStyle lineStyle, string trackerFormat)
         : base(key, allocator)
      {
         // This is the list number from Line. Add looks the list up by that number, so after a
         // reallocation points go to the newest list.
         values = Line(title, color, lineStyle, trackerFormat);
      }

      public void Add(int idx, double value)
      {
         Add(values, idx, value);
      }
   }

   /// <summary>
   /// One value of each sample.
   /// </summary>
   public class ParameterSeries : ValueSeries, IPlotIPSampleSeries
   {
      private readonly Func<IPSample, double> getter;

      public ParameterSeries(string key, string title, Func<IPSample, double> getter, OxyColor color, IAllocator allocator, string trackerFormat)
         : base(key, title, color, allocator, LineStyle.Solid, trackerFormat)
      {
         this.getter = getter;
      }

      public void Add(int idx, IPSample sample)
      {
         // The double argument selects the Add(int, double) overload of ValueSeries.
         Add(idx, getter(sample));
      }
   }

   /// <summary>
   /// The avg of a stat of each sample.
   /// </summary>
   public class StatSeries : ParameterSeries
   {
      /// <summary>
      /// Only the avg field is plotted; the Stat's min and max are dropped.
      /// </summary>
      public StatSeries(string key, string title, Func<IPSample, IPSample.Stat> getter, OxyColor color, IAllocator allocator, string trackerFormat)
         : base(key, title, sample => getter(sample).avg, color, allocator, trackerFormat)
      {
      }
   }
}
