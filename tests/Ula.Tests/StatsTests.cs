/*
 * Checks the IPStatsCollector: windows of samples that close at fixed counts and report an average
 * FPS, when the two correlation events fire, the FPS and GC summary rows, and the FPS histogram
 * bins. The last test checks the histogram view model's minimum column height.
 */
using System.Collections.Generic;
using System.Linq;
using OxyPlot.Series;
using Ula.Features.LogPlots;
using Ula.Unity;
using Xunit;

namespace Ula.Tests
{
    public class StatsTests
    {
        private readonly IPStatsCollector stats = new IPStatsCollector();

        private void Add(double frametime, double gcDuration = 0)
        {
            stats.Add(new IPSample
            {
                frametime = new IPSample.Stat { avg = frametime },
                mono_memory = new IPSample.MonoMemory { collection_total_duration = gcDuration, max_number_of_collections = gcDuration > 0 ? 1 : 0, allocated_heap = 1000 },
            });
        }

        [Fact]
        public void WindowsCloseAtSamples60And70()
        {
            var added = 0;
            var ends = new List<(int, int)>();
            var averages = new List<double>();
            stats.windowEnd += window => ends.Add((window, added));
            stats.windowAvg += (window, fps) => averages.Add(fps);
            while (added < 70)
                Add(++added <= 10 ? 10 : 20);
            // The first window ends when the 60th sample is added and the second at the 70th.
            // SrcIdx gives their last sample indices, 59 and 69.
            Assert.Equal(new[] { (0, 60), (1, 70) }, ends);
            Assert.Equal((59, 69), (stats.SrcIdx(0), stats.SrcIdx(1)));
            Assert.Equal(2, averages.Count);
            // Window 0 averages all 60 samples: (10×100 + 50×50)/60. Window 1 averages exactly 50,
            // so it leaves out the first ten samples.
            Assert.Equal((10 * 100 + 50 * 50) / 60.0, averages[0], 9);
            Assert.Equal(50, averages[1], 9);
        }

        [Theory]
        [InlineData(5, 0)]
        [InlineData(6, 1)]
        public void Corr2EventsNeedMoreThanFiveGcOnlyPairs(int gcSamples, int events)
        {
            var corr2 = 0;
            stats.windowLCorr2 += (window, r) => corr2++;
            stats.windowRCorr2 += (window, r) => corr2++;
            for (int i = 0; i < 60; i++)
                Add(16 + i % 7, i < gcSamples ? i + 1 : 0);
            Assert.Equal(2 * events, corr2);
        }

        [Fact]
        public void FpsAndGcRowsAndHistogramOnAFewSamples()
        {
            // With no samples there are no FPS rows.
            Assert.Empty(stats.FPSStats());
            Add(10);
            Add(20, 3);
            Add(25, 5);

            var fps = stats.FPSStats().ToDictionary(r => r.Item1, r => r.Item2);
            Assert.Equal(7, fps.Count);
            // FPS is 1000 divided by frametime: 100, 50 and 40, which gives a mean of 190/3.
            Assert.Equal(190 / 3.0, fps["Mean (x̅)"], 9);
            Assert.Equal((40.0, 100.0, 3.0), (fps["Min"], fps["Max"], fps["Samples #"]));
            var gc = stats.GCStats();
            Assert.Equal(new[] { "Garbage collections #", "GC total time, sec", "Max allocated heap", "Frametime&GC Pearson correlation", "Frametime&GC Spearman correlation" }, gc.Select(r => r.Item1));
            // GC time is 3 + 5 = 8 ms, reported as 0.008 seconds.
            Assert.Equal(0.008, gc[1].Item2, 9);
            // 50 and 40 FPS fall in the second and third bins.
            Assert.Equal(new[] { 0, 1, 1, 0, 0 }, stats.FPSHistogramBins.Select(b => b.Count));
        }

        [Fact]
        public void HistogramColumnUnderATenthIsATenth()
        {
            var histogram = new HistogramViewModel("FPS");
            histogram.New(h => { h.Add("0-35", 0); h.Add("35-45", 4); });
            var columns = histogram.PlotsModel.Series.OfType<ColumnSeries>().Single().Items;
            // A count of 0 is drawn as 0.1, and 4 is drawn as given.
            Assert.Equal(new[] { 0.1, 4 }, columns.Select(c => c.Value));
        }
    }
}
