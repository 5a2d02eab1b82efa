/*
 * Console entry point that takes one capture file and feeds its lines to MainViewModel.Read. It
 * then prints each log line with its sample index, the point count of every plot series, the FPS
 * and GC statistics and the FPS histogram's bins. It returns 1 on a wrong argument count or when
 * the file cannot be opened or read, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace Ula
{
    /// <summary>
    /// The console start: reads a capture and prints what the log, the plots, the statistics and
    /// the histogram hold.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Ula CAPTURE   (a capture of: adb logcat -v time -s Unity)");
                return 1;
            }
            // The callback that shows a line has an empty body; everything is printed after the
            // read instead.
            var main = new MainViewModel((line, count) => { });
            try
            {
                // ReadLine gives null at the end of the file, which ends Read.
                using (var reader = new StreamReader(args[0]))
                    main.Read(reader.ReadLine);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            Console.WriteLine("== Log (sample, line)");
            foreach (var line in main.Log.Lines)
            {
                int sample = main.Sync.SampleIdx(line.idx);
                // A negative sample index, a line with no sample, prints as "-".
                Console.WriteLine("{0}\t{1}", sample < 0 ? "-" : sample.ToString(), line.Text);
            }
            Console.WriteLine("== Plots");
            foreach (var plot in main.Plots.Plots)
            {
                Console.WriteLine(plot.Title);
                // Every series is cast to ItemsSeries, so a series of another kind would throw
                // InvalidCastException here.
                foreach (ItemsSeries series in plot.Series)
                    Console.WriteLine("  {0}: {1} points", series.Title, series.ItemsSource.Cast<object>().Count());
            }
            Console.WriteLine("== FPS");
            foreach (var row in main.Stats.FPSStats())
                Console.WriteLine("{0}: {1:0.###}", row.Item1, row.Item2);
            Console.WriteLine("== GC");
            foreach (var row in main.Stats.GCStats())
                Console.WriteLine("{0}: {1:0.###}", row.Item1, row.Item2);
            Console.WriteLine("== FPS histogram");
            var model = main.Histogram.PlotsModel;
            // Single needs exactly one category axis and one column series; labels and columns are
            // then paired by index.
            var labels = model.Axes.OfType<CategoryAxis>().Single().Labels;
            var columns = model.Series.OfType<ColumnSeries>().Single().Items;
            for (int i = 0; i < labels.Count; i++)
                Console.WriteLine("{0}: {1}", labels[i], columns[i].Value);
            return 0;
        }
    }
}
