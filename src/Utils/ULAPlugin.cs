/*
 * Gathers per-sample frame and garbage-collection figures into whole-run totals and sliding-window
 * statistics, and shows lists of values as a column chart. IPStatsCollector.Add feeds each sample
 * into the whole-run accumulators and into a 60-slot ring buffer. Whenever the buffer count is 60
 * and the run count is a multiple of ten, Add recomputes the window statistics and hands them to
 * subscribers through the window events, finishing with windowEnd. FPSStats, GCStats and
 * FPSHistogramBins read the whole-run state on demand. HistogramViewModel rebuilds its chart
 * through New, whose callback fills it with Add before one redraw.
 */
namespace Ula.Utils {
    using System.ComponentModel;
    public class NotifyPropertyChanged : INotifyPropertyChanged{
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName) {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null) {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace Ula.Features.LogPlots {
    using OxyPlot;
    using OxyPlot.Axes;
    using Utils;
    using OxyPlot.Series;
    /// <summary>
    /// Holds a column chart whose categories are the labels and whose heights are plotted on a
    /// logarithmic vertical axis.
    /// </summary>
    public class HistogramViewModel : NotifyPropertyChanged {
        private PlotModel plotModel;
        CategoryAxis axis;
        ColumnSeries series;

        public HistogramViewModel(string title) {
            PlotsModel = new PlotModel {
                PlotAreaBorderThickness = new OxyThickness(0),
                PlotMargins = new OxyThickness(double.NaN),
                IsLegendVisible = false,
                TitleFontSize = 12,
                TitleFontWeight = OxyPlot.FontWeights.Normal,
                Title = title
            };

            // A logarithmic axis cannot show zero, so the visible floor is 0.1; Add and the column
            // base value use the same 0.1.
            PlotsModel.Axes.Add(new LogarithmicAxis {
                Position = AxisPosition.Left,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                AxislineStyle = LineStyle.Solid,
                AbsoluteMinimum = 0,
                Minimum = 0.1d,
                StringFormat = "N0"
            });
            PlotsModel.Axes.Add(axis = new CategoryAxis { IsZoomEnabled = false, IsPanEnabled = false, Position = AxisPosition.Bottom });
            PlotsModel.Series.Add(series = new ColumnSeries{BaseValue = 0.1d});
        }

        /// <summary>
        /// The callback is expected to call Add once per column. The chart is redrawn only after it
        /// returns, so a full rebuild causes one refresh, not one per column.
        /// </summary>
        public void New(System.Action<HistogramViewModel> adder) {
            axis.Labels.Clear();
            series.Items.Clear();
            adder(this);
            PlotsModel.InvalidatePlot(true);
        }

        public void Add(string label, double value) {
            axis.Labels.Add(label);
            // Values below 0.1, including zero and negatives, are raised to 0.1 so they sit on the
            // log axis floor. For example, 0 becomes 0.1. A category index of -1 lets the item
            // take its position in the list, which keeps it paired with the label added just
            // before.
            series.Items.Add(new ColumnItem(value < 0.1d ? 0.1d : value, -1));
        }

        /// <summary>
        /// Unlike New, this leaves the chart empty and redraws at once.
        /// </summary>
        public void Clear() {
            axis.Labels.Clear();
            series.Items.Clear();
            PlotsModel.InvalidatePlot(true);

        }

        public PlotModel PlotsModel {
            get {
                return this.plotModel;
            }

            set {
                plotModel = value;
                // Raising the change lets a bound view pick up a replaced model.
                OnPropertyChanged("PlotsModel");
            }
        }
    }
}

namespace Ula.Features.LogPlots {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Meta.Numerics.Statistics;
    using Ula.Unity;
    using Ula.Utils;

    /// <summary>
    /// Accumulates whole-run FPS and GC statistics and emits sliding-window statistics over the
    /// last 60 samples, recomputed every 10 samples.
    /// </summary>
    public class IPStatsCollector {



        private const int windowW = 60;
        private const int windowS = 10;

        /// <summary>
        /// Each delegate starts as a no-op lambda, so Add can call it without a null check. The
        /// accessors below only add or remove subscriber delegates, so the no-op stays in place.
        /// </summary>
        Action<int, double>
        onWindowAvg = (i, v) => { },
        onWindowSigma = (i, v) => { },
        onWindowGCSigma = (i, v) => { },
        onWindowLCorr = (i, v) => { },
        onWindowRCorr = (i, v) => { },
        onWindowLCorr2 = (i, v) => { },
        onWindowRCorr2 = (i, v) => { };
        Action<int> onWindowEnd = (i) => { };

        public event Action<int, double> windowAvg {
            add {
                onWindowAvg += value;
            }

            remove {
                onWindowAvg -= value;
            }
        }



        public event Action<int, double> windowSigma {
            add {
                onWindowSigma += value;
            }

            remove {
                onWindowSigma -= value;
            }
        }


        public event Action<int, double> windowGCSigma {
            add {
                onWindowGCSigma += value;
            }

            remove {
                onWindowGCSigma -= value;
            }
        }


        public event Action<int, double> windowLCorr {
            add {
                onWindowLCorr += value;
            }

            remove {
                onWindowLCorr -= value;
            }
        }

        public event Action<int, double> windowRCorr {
            add {
                onWindowRCorr += value;
            }

            remove {
                onWindowRCorr -= value;
            }
        }

        public event Action<int, double> windowLCorr2 {
            add {
                onWindowLCorr2 += value;
            }

            remove {
                onWindowLCorr2 -= value;
            }
        }

        public event Action<int, double> windowRCorr2 {
            add {
                onWindowRCorr2 += value;
            }

            remove {
                onWindowRCorr2 -= value;
            }
        }

        public event Action<int> windowEnd {
            add {
                onWindowEnd += value;
            }

            remove {
                onWindowEnd -= value;
            }
        }



        Sample fpsSample = new Sample();
        Sample fpsWindowSample = new Sample();
        /// <summary>
        /// Pairs frame time with GC duration for every sample. The "Only" variants keep just the
        /// pairs whose GC duration is above zero.
        /// </summary>
        BivariateSample frameTgcSample = new BivariateSample();
        BivariateSample frameTgcWindowSample = new BivariateSample();
        BivariateSample frameTgcOnlySample = new BivariateSample();
        BivariateSample frameTgcOnlyWindowSample = new BivariateSample();
        /// <summary>
        /// Five FPS bins bounded by these six edges, for example 35 to 45.
        /// </summary>
        Histogram fpsHist = new Histogram(new List<double> { 0, 35, 45, 55, 65, 100 });
        RingBuffer<IPSample> windowRB = new RingBuffer<IPSample>(windowW);

        int gcCount = 0;
        double gcTime = 0, maxMem = 0;
        int windowIdx = 0;

        public void Add(IPSample sample) {
            frameTgcSample.Add(sample.frametime.avg, sample.mono_memory.collection_total_duration);
            if(sample.mono_memory.collection_total_duration > 0) {
                frameTgcOnlySample.Add(sample.frametime.avg, sample.mono_memory.collection_total_duration);
            }
            var fps = sample.frametime.avg.ToFPS();
            fpsSample.Add(fps);
            fpsHist.Add(fps);
            // gcCount adds each sample's collection count, gcTime sums durations, and maxMem keeps
            // the largest heap value seen.
            gcCount += sample.mono_memory.max_number_of_collections;
            gcTime += sample.mono_memory.collection_total_duration;
            maxMem = Math.Max(sample.mono_memory.allocated_heap, maxMem);
            windowRB.Add(sample);
            // Both conditions must hold. With an empty buffer at the start, the first window fires
            // at sample 60, then at 70, 80 and so on, matching SrcIdx.
            if(windowRB.Count == windowW && fpsSample.Count % windowS == 0) {
                // The window samples are rebuilt from the buffer each time, so they reflect only
                // the buffered samples.
                fpsWindowSample.Clear();
                frameTgcWindowSample.Clear();
                frameTgcOnlyWindowSample.Clear();
                windowRB.ForEach(s => {
                    fpsWindowSample.Add(s.frametime.avg.ToFPS());
                    frameTgcWindowSample.Add(s.frametime.avg, s.mono_memory.collection_total_duration);
                    if(s.mono_memory.collection_total_duration > 0) {
                        frameTgcOnlyWindowSample.Add(s.frametime.avg, s.mono_memory.collection_total_duration);
                    }

                });
                onWindowAvg(windowIdx, fpsWindowSample.Mean);
                onWindowSigma(windowIdx, fpsWindowSample.StandardDeviation);
                onWindowGCSigma(windowIdx, frameTgcWindowSample.Y.StandardDeviation);
                onWindowLCorr(windowIdx, frameTgcWindowSample.PearsonRTest().Statistic);
                onWindowRCorr(windowIdx, frameTgcWindowSample.SpearmanRhoTest().Statistic);
                // The GC-only correlations are emitted only when more than five samples in the
                // window had GC time. windowEnd still fires for every window, so subscribers may
                // receive it without the two "2" values.
                if(frameTgcOnlyWindowSample.Count > 5) {
                    onWindowLCorr2(windowIdx, frameTgcOnlyWindowSample.PearsonRTest().Statistic);
                    onWindowRCorr2(windowIdx, frameTgcOnlyWindowSample.SpearmanRhoTest().Statistic);
                }
                onWindowEnd(windowIdx);

                // windowIdx counts emitted windows, and SrcIdx maps it back to a sample position.
                windowIdx++;
            }
        }

        public void Clear() {
            // The window buffer is not among the cleared fields, and neither are the window
            // samples, which are rebuilt on the next window.
            fpsSample.Clear();
            frameTgcSample.Clear();
            frameTgcOnlySample.Clear();
            fpsHist.Clear();
            gcCount = 0;
            gcTime = 0;
            maxMem = 0;
            windowIdx = 0;
        }

        public ObservableCollection<Tuple<string, double>> FPSStats() {
            return FPSStats(fpsSample);
        }
        public HistogramBinsCollection FPSHistogramBins {
            get {
                return fpsHist.Bins;
            }
        }

        /// <summary>
        /// Maps a window index to the zero-based index of its last source sample: window 0 ends at
        /// sample 59, window 3 at 59 + 3 * 10 = 89.
        /// </summary>
        public int SrcIdx(int sidx) {
            return windowW - 1 + sidx * windowS;
        }

        /// <summary>
        /// A statistic that throws, for example on too few values, ends the list early. The caller
        /// then gets the entries added before the throw, possibly none.
        /// </summary>
        ObservableCollection<Tuple<string, double>> FPSStats(Sample sample) {
            var fpsStats = new ObservableCollection<Tuple<string, double>>();
            try {
                fpsStats.Add(new Tuple<string, double>("Mean (x̅)", sample.Mean));
                fpsStats.Add(new Tuple<string, double>("Std. Deviation (σ)", sample.StandardDeviation));
                fpsStats.Add(new Tuple<string, double>("Min", sample.Minimum));
                fpsStats.Add(new Tuple<string, double>("Max", sample.Maximum));
                var iQR = sample.InterquartileRange;
                fpsStats.Add(new Tuple<string, double>(".25->", iQR.LeftEndpoint));
                fpsStats.Add(new Tuple<string, double>("<-.75", iQR.RightEndpoint));
                fpsStats.Add(new Tuple<string, double>("Samples #", sample.Count));

            } catch { }
            return fpsStats;
        }

        public ObservableCollection<Tuple<string, double>> GCStats() {
            var gcStats = new ObservableCollection<Tuple<string, double>>();
            try {
                gcStats.Add(new Tuple<string, double>("Garbage collections #", gcCount));
                // gcTime is divided by 1000 to match the seconds label.
                gcStats.Add(new Tuple<string, double>("GC total time, sec", gcTime / 1000.0));
                gcStats.Add(new Tuple<string, double>("Max allocated heap", maxMem));
                // The first correlation pair uses every sample, counting frames with no GC as
                // zero. The second pair uses only frames that had GC time. As in FPSStats, a
                // throwing test cuts the list short.
                var correlationTest = frameTgcSample.PearsonRTest();
                gcStats.Add(new Tuple<string, double>("Frametime&GC Pearson correlation", correlationTest.Statistic));
                var rhoTest = frameTgcSample.SpearmanRhoTest();
                gcStats.Add(new Tuple<string, double>("Frametime&GC Spearman correlation", rhoTest.Statistic));

                var correlationTest2 = frameTgcOnlySample.PearsonRTest();
                gcStats.Add(new Tuple<string, double>("Frametime@GC Pearson correlation", correlationTest2.Statistic));
                var rhoTest2 = frameTgcOnlySample.SpearmanRhoTest();
                gcStats.Add(new Tuple<string, double>("Frametime@GC Spearman correlation", rhoTest2.Statistic));


            } catch { }
            return gcStats;
        }

        /// <summary>
        /// Exposes the window length of 60 samples, so callers can relate window indices to sample
        /// counts.
        /// </summary>
        public int WindowW {
            get {
                return windowW;
            }
        }

    }
}
