/*
 * Checks how log lines and profiler samples are matched by time: each sample owns the lines
 * stamped up to one second before it. With SamplesLinesSync linking the log and the plots,
 * selecting a line or clicking a sample marks the sample and its lines on both sides.
 */
using System;
using System.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using Ula.Features.LogPlots;
using Ula.Features.Synchronization;
using Ula.Unity;
using Xunit;

namespace Ula.Tests
{
    public class SynchronizationTests
    {
        private static readonly DateTime t0 = new DateTime(2026, 12, 14, 10, 0, 0);

        [Fact]
        public void LinesUpToOneSecondBeforeASampleAreItsLines()
        {
            var sync = new UnlimitedSynchronizator();
            sync.NextLineIdx(t0.AddSeconds(-1.5));
            sync.NextLineIdx(t0.AddSeconds(-1));
            sync.NextLineIdx(t0.AddSeconds(-0.2));
            Assert.Equal(0, sync.NextSampleIdx(t0));
            // A line at +0.1 s falls within the second before the next sample at +1 s.
            sync.NextLineIdx(t0.AddSeconds(0.1));
            Assert.Equal(1, sync.NextSampleIdx(t0.AddSeconds(1)));

            Assert.Equal(new[] { 1, 2 }, sync.LineIdx(0));
            Assert.Equal(new[] { 3 }, sync.LineIdx(1));
            // A line that no sample owns maps to invalidIdx.
            Assert.Equal(Synchronizator.invalidIdx, sync.SampleIdx(0));
            Assert.Equal(0, sync.SampleIdx(2));
        }

        [Fact]
        public void SelectingALineOrASampleSelectsBoth()
        {
            var sync = new UnlimitedSynchronizator();
            var log = new LogViewModel((row, rows) => { });
            var plots = new DetailPlotsViewModel();
            // No reference is kept, so the test relies on the constructor wiring the log and the
            // plots together.
            new SamplesLinesSync(sync, plots, log);
            log.NewLineOnline(sync.NextLineIdx(t0.AddSeconds(-5)), "old");
            log.NewLineOnline(sync.NextLineIdx(t0.AddSeconds(-0.5)), "a");
            log.NewLineOnline(sync.NextLineIdx(t0.AddSeconds(-0.3)), "b");
            for (int i = 0; i < 3; i++)
                plots.Add(sync.NextSampleIdx(t0.AddSeconds(i)), new IPSample());

            // Selecting b marks sample 0 on every plot and selects both of its lines, a and b.
            log.SelectedItem = log.Lines[2];
            Assert.All(plots.Plots, plot => Assert.Equal(0, ((LineAnnotation)plot.Annotations.Single()).X));
            Assert.Equal(new[] { false, true, true }, log.Lines.Select(l => l.IsSelected));

            // "old" is five seconds early and belongs to no sample, so every mark and selection
            // clears.
            log.SelectedItem = log.Lines[0];
            Assert.All(plots.Plots, plot => Assert.Empty(plot.Annotations));
            Assert.DoesNotContain(log.Lines, l => l.IsSelected);

            // A click at 0.2 on the first plot picks sample 0 and selects its lines in the log
            // again.
            PlotsTests.Click(plots.Plots[0], 0.2);
            Assert.All(plots.Plots, plot => Assert.Equal(0, ((LineAnnotation)plot.Annotations.Single()).X));
            Assert.Equal(new[] { false, true, true }, log.Lines.Select(l => l.IsSelected));
        }
    }
}
