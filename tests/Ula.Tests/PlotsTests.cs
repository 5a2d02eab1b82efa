/*
 * Exercises the detail plots view model, which keeps one OxyPlot model per stat group. Each added
 * sample lands at its index in every group's series. The series can switch between a bounded ring
 * and an unbounded list. The selected sample is drawn as a line annotation, and a mouse click
 * raises Selected with the nearest sample index. Points and Click are also used by the start and
 * synchronization tests.
 */
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using Ula.Features.LogPlots;
using Ula.Unity;
using Xunit;

namespace Ula.Tests
{
    public class PlotsTests
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so every test starts from empty
        /// plots.
        /// </summary>
        private readonly DetailPlotsViewModel plots = new DetailPlotsViewModel();

        internal static IEnumerable<object> Points(PlotModel plot, string title)
        {
            // Single throws unless exactly one items series has the title, so a renamed or
            // duplicated series fails the calling test.
            return plot.Series.OfType<ItemsSeries>().Single(s => s.Title == title).ItemsSource.Cast<object>();
        }

        /// <summary>
        /// A left mouse-down on the plot, data units right of sample 0.
        /// </summary>
        internal static void Click(PlotModel plot, double x)
        {
            // Rendering once to SVG lays out the axes and plot area, so the transform and centre
            // used below have screen values.
            SvgExporter.ExportToString(plot, 600, 400, false);
            // The click lands at data x on the default x axis, halfway down the plot area.
            var position = new ScreenPoint(plot.DefaultXAxis.Transform(x), plot.PlotArea.Center.Y);
            plot.HandleMouseDown(plot, new OxyMouseDownEventArgs { ChangedButton = OxyMouseButton.Left, Position = position });
        }

        private static IPSample Sample(double frametime)
        {
            // Only frametime, draw calls, fixed update counts and used heap are set. used_heap is
            // 3 × 1024 × 1024 bytes, and the memory plot is expected to show it as 3.
            return new IPSample
            {
                frametime = new IPSample.Stat { avg = frametime },
                draw_call = new IPSample.StatBatched { avg = 15, batched = 21 },
                player_detail = new IPSample.PlayerDetail { fixed_update_count_min = 1, fixed_update_count_max = 3 },
                mono_memory = new IPSample.MonoMemory { used_heap = 3 * 1024 * 1024 },
            };
        }

        [Fact]
        public void SampleLandsAtItsIndexInEachKeysPlot()
        {
            plots.Add(5, Sample(20));
            // GetPlotter returns a callback that takes a sample index and a value; here sample 5
            // gets 3 logs.
            plots.GetPlotter("LogsPerSample")(5, 3);

            // Every series across the eight plots must hold exactly one item, for sample 5.
            Assert.Equal(new[] { "cpu", "render", "playerFUC", "player", "scripts", "memory", "memoryNoC", "logsPSam" }, plots.Plots.Select(p => p.Title));
            Assert.All(plots.Plots.SelectMany(p => p.Series.OfType<ItemsSeries>()), s => Assert.Single(s.ItemsSource.Cast<object>()));
            var byTitle = plots.Plots.ToDictionary(p => p.Title);
            Assert.Equal(new DataPoint(5, 20), Points(byTitle["cpu"], "frametime").Single());
            Assert.Equal(new DataPoint(5, 15), Points(byTitle["render"], "draw-call #").Single());
            Assert.Equal(new DataPoint(5, 21), Points(byTitle["render"], "draw-call # batched").Single());
            // The fixed update count is a high-low item spanning min 1 to max 3 at x = 5.
            var range = (HighLowItem)Points(byTitle["playerFUC"], "Fix Upd count").Single();
            Assert.Equal((5.0, 1.0, 3.0), (range.X, range.Low, range.High));
            Assert.Equal(new DataPoint(5, 3), Points(byTitle["memory"], "used heap").Single());
            Assert.Equal(new DataPoint(5, 3), Points(byTitle["logsPSam"], "logs #").Single());
        }

        [Fact]
        public void RingModeKeepsTheLastPointsAndListModeAllOfThem()
        {
            plots.Add(0, Sample(10));
            // The ring of 2 is switched on after sample 0. After samples 1 to 4, each series keeps
            // only 3 and 4, with frametime points 30 and 40.
            plots.UseRingBuffer(2);
            for (int i = 1; i <= 4; i++)
            {
                plots.Add(i, Sample(10 * i));
                plots.GetPlotter("LogsPerSample")(i, 1);
            }
            Assert.All(plots.Plots.SelectMany(p => p.Series.OfType<ItemsSeries>()), s => Assert.Equal(2, s.ItemsSource.Cast<object>().Count()));
            Assert.Equal(new object[] { new DataPoint(3, 30), new DataPoint(4, 40) }, Points(plots.Plots[0], "frametime"));

            // After switching back to the list, samples 5 to 8 give exactly four frametime points,
            // so the ring's points 3 and 4 are not carried over.
            plots.UseList();
            for (int i = 5; i <= 8; i++)
                plots.Add(i, Sample(10 * i));
            Assert.Equal(4, Points(plots.Plots[0], "frametime").Count());
        }

        [Fact]
        public void SelectMarksTheSampleOnEveryPlotAndUnselectTakesTheMarkAway()
        {
            // Selecting 4 after 3 leaves a single annotation at x = 4 on each plot, so a new mark
            // replaces the old one.
            plots.Select(3);
            plots.Select(4);
            Assert.All(plots.Plots, p => Assert.Equal(4, ((LineAnnotation)p.Annotations.Single()).X));
            plots.Unselect();
            Assert.All(plots.Plots, p => Assert.Empty(p.Annotations));
        }

        [Fact]
        public void ClickRaisesSelectedWithTheNearestSample()
        {
            for (int i = 0; i < 5; i++)
                plots.Add(i, Sample(20));
            var selected = new List<int>();
            plots.Selected += selected.Add;
            // Clicks at 2.4 and 2.6 on the second plot select samples 2 and 3, the nearest to
            // each.
            Click(plots.Plots[1], 2.4);
            Click(plots.Plots[1], 2.6);
            Assert.Equal(new[] { 2, 3 }, selected);
        }
    }
}
