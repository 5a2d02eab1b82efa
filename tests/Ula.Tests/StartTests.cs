/*
 * Runs the whole application model over the example capture file placed next to the test assembly.
 * It checks the log lines kept and the sample each one maps to, the per-group plots, and the FPS
 * histogram. It also checks that selecting a log line marks the plots, that the log limit carries
 * over to the plots, and that the program exits with 1 when started without a capture.
 */
using System;
using System.IO;
using System.Linq;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xunit;

namespace Ula.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The scroll callback is ignored here.
        /// </summary>
        private readonly MainViewModel main = new MainViewModel((row, rows) => { });

        private void ReadExample()
        {
            using (var reader = new StreamReader(Path.Combine(AppContext.BaseDirectory, "capture.log")))
                main.Read(reader.ReadLine);
        }

        [Fact]
        public void ReadsTheExampleCaptureIntoLogPlotsAndHistogram()
        {
            ReadExample();

            Assert.Equal(new[] { "Game started", "Loading level 2", "gpu-idle>      min:  1.0   max:  2.0   avg:  1.5", "Texture \"grass\" is missing", "Level 2 ready", "Game paused" },
                         main.Log.Lines.Select(l => l.Text));
            // The first two lines belong to samples 0 and 1, and the fourth and fifth to sample 2.
            // The stray stat line and the last line map to no sample (-1).
            Assert.Equal(new[] { 0, 1, -1, 2, 2, -1 }, main.Log.Lines.Select(l => main.Sync.SampleIdx(l.idx)));
            // The unrecognised gpu-idle stat line gets no line index.
            Assert.Equal(-1, main.Log.Lines[2].idx);
            Assert.All(main.Plots.Plots.SelectMany(p => p.Series.OfType<ItemsSeries>()), s => Assert.Equal(3, s.ItemsSource.Cast<object>().Count()));
            // Logs per sample are 1, 1 and 2, since sample 2 owns two lines.
            Assert.Equal(new[] { 1.0, 1, 2 }, PlotsTests.Points(main.Plots.Plots.Last(), "logs #").Select(p => ((OxyPlot.DataPoint)p).Y));
            var histogram = main.Histogram.PlotsModel;
            Assert.Equal(new[] { "0-35", "35-45", "45-55", "55-65", "65-100" }, histogram.Axes.OfType<CategoryAxis>().Single().Labels);
            // The empty 45-55 and 65-100 bins are drawn as 0.1, matching the minimum column height
            // tested in StatsTests.
            Assert.Equal(new[] { 1, 1, 0.1, 1, 0.1 }, histogram.Series.OfType<ColumnSeries>().Single().Items.Select(c => c.Value));
        }

        [Fact]
        public void SelectingALineMarksItsSampleOnThePlots()
        {
            ReadExample();
            main.Log.SelectedItem = main.Log.Lines[4];
            // Lines[4], "Level 2 ready", belongs to sample 2, so every plot gets one annotation at
            // x = 2.
            Assert.All(main.Plots.Plots, p => Assert.Equal(2, ((LineAnnotation)p.Annotations.Single()).X));
        }

        [Fact]
        public void PlotsFollowTheLogsLimit()
        {
            ReadExample();
            // The limit is set between the two reads, so the second read runs with a limit of 2.
            // That leaves two log lines and two points in every series.
            main.Log.IsLimited = true;
            main.Log.Limit = 2;
            ReadExample();
            Assert.Equal(2, main.Log.Lines.Count);
            Assert.All(main.Plots.Plots.SelectMany(p => p.Series.OfType<ItemsSeries>()), s => Assert.Equal(2, s.ItemsSource.Cast<object>().Count()));
        }

        [Fact]
        public void ProgramWithoutACaptureExitsWithOne()
        {
            // The entry point is called with an empty argument array and must return 1.
            var entry = typeof(MainViewModel).Assembly.EntryPoint;
            Assert.Equal(1, entry.Invoke(null, new object[] { new string[0] }));
        }
    }
}
