using System;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Series;
using Ula.OP;

namespace Ula.Plots
{
   /// <summary>
   /// What the series share: their key, the OxyPlot series they draw and the point lists that the
   /// allocator hands them, now and each time it reallocates.
   /// </summary>
   public abstract class PlotSeries : IPlotSeries
   {
      private readonly IAllocator allocator;
      private readonly List<IList<DataPoint>> lists = new List<IList<DataPoint>>();
      private readonly List<Series> drawn = new List<Series>();

      protected PlotSeries(string key, IAllocator allocator)
      {
         Key = key;
         this.allocator = allocator;
      }

      public string Key { get; private set; }

      public void AddTo(PlotModel model)
      {
         drawn.ForEach(model.Series.Add);
      }

      public void Clear()
      {
         lists.ForEach(points => points.Clear());
      }

      protected void Draw(Series series)
      {
         drawn.Add(series);
      }

      /// <summary>
      /// Takes a point list from the allocator and hands it to use, now and at each reallocation;
      /// returns the list's number for Add.
      /// </summary>
      protected int Allocate(Action<IList<DataPoint>> use)
      {
         int list = lists.Count;
         lists.Add(null);
         allocator.Alloc(points => { lists[list] = points; use(points); });
         return list;
      }

      /// <summary>
      /// A line drawn from a point list of its own.
      /// </summary>
      protected int Line(string title, OxyColor color, LineStyle lineStyle, string trackerFormat)
      {
         var line = new LineSeries { Title = title, Color = color, LineStyle = lineStyle };
         if (trackerFormat != null)
            line.TrackerFormatString = trackerFormat;
         Draw(line);
         return Allocate(points => line.ItemsSource = points);
      }

      protected void Add(int list, int idx, double value)
      {
         lists[list].Add(new DataPoint(idx, value));
      }
   }
}
