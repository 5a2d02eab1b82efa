/*
 * Wires a capture through its stages. The parser hands each record of the Unity tag to the
 * profiler filter; records that pass become log lines, and SampleReadyEvent sends samples to the
 * plots, the statistics and the LogsPerSample series. The UnlimitedSynchronizator hands out line
 * and sample indexes in read order, and SamplesLinesSync uses them to select across the plots and
 * the log. The log's limit settings decide whether the plot series keep every point or only the
 * last Limit points.
 */
using System;
using Ula.Adb;
using Ula.Features.LogPlots;
using Ula.Features.Synchronization;
using Ula.Unity;

namespace Ula
{
    /// <summary>
    /// Where the parts meet: a capture is read into the log, the plots and the statistics, and
    /// the plots and the log select together.
    /// </summary>
    class MainViewModel
    {
        private readonly Parser parser = new Parser("Unity");
        private readonly IPSampleFilter filter = new IPSampleFilter();
        private readonly UnlimitedSynchronizator sync = new UnlimitedSynchronizator();
        private readonly SamplesLinesSync samplesLinesSync;
        private readonly Plotter logsPerSample;
        private int linesSinceSample;

        public MainViewModel(Action<int, int> showLineCB)
        {
            Log = new LogViewModel(showLineCB);
            Plots = new DetailPlotsViewModel();
            Stats = new IPStatsCollector();
            Histogram = new HistogramViewModel("FPS");
            samplesLinesSync = new SamplesLinesSync(sync, Plots, Log);
            logsPerSample = Plots.GetPlotter("LogsPerSample");
            filter.SampleReadyEvent += OnSampleReady;
            // Lines the filter cannot take as a parameter still reach the log, through the
            // overload of NewLineOnline that takes no index.
            filter.UnknownParameterEvent += line => Log.NewLineOnline(line);
            Log.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsLimited" || e.PropertyName == "Limit")
                {
                    // Either switch drops the points plotted so far, because every series is
                    // handed a fresh list.
                    if (Log.IsLimited)
                        Plots.UseRingBuffer(Log.Limit);
                    else
                        Plots.UseList();
                }
            };
        }

        public LogViewModel Log { get; private set; }
        public DetailPlotsViewModel Plots { get; private set; }
        public IPStatsCollector Stats { get; private set; }
        public HistogramViewModel Histogram { get; private set; }
        public SamplesLinesSync.ISynchronizator Sync { get { return sync; } }

        /// <summary>
        /// Reads a capture; nextLine returns null at its end.
        /// </summary>
        public void Read(Func<string> nextLine)
        {
            parser.Parse(nextLine, record =>
            {
                var passed = filter.Filter(record);
                // A null from the filter returns false, which keeps the parser from skipping the
                // following lines as this record's trace.
                if (passed == null)
                    return false;
                Log.NewLineOnline(sync.NextLineIdx(passed.datetime), passed.content);
                // Counts the log lines since the last sample. OnSampleReady plots the count and
                // resets it, so three lines between two samples give the point (idx, 3).
                linesSinceSample++;
                return true;
            });
            // Rebuilt once per Read, after the whole capture, from the FPS bins that Stats
            // gathered through OnSampleReady.
            Histogram.New(histogram =>
            {
                foreach (var bin in Stats.FPSHistogramBins)
                    histogram.Add(bin.Range.LeftEndpoint + "-" + bin.Range.RightEndpoint, bin.Count);
            });
        }

        private void OnSampleReady(IPSample sample, DateTime dt)
        {
            // The plots and LogsPerSample both take this same idx, so their points line up on x.
            int idx = sync.NextSampleIdx(dt);
            Plots.Add(idx, sample);
            Stats.Add(sample);
            logsPerSample(idx, linesSinceSample);
            linesSinceSample = 0;
        }
    }
}
