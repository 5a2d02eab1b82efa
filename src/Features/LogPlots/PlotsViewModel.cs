using OxyPlot;
using OxyPlot.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using Ula.OP;
using Ula.Plots;
using Ula.Unity;

namespace Ula.Features.LogPlots
{
	/// <summary>
	/// One plot per key of the series that the child defines; the samples are selected on them.
	/// </summary>
	public abstract class PlotsViewModel : ISingleSelectable
	{
		private const int defaultRingCapacity = 1000;
		private readonly PVAllocator pvAllocator = new PVAllocator(defaultRingCapacity);
		private readonly List<PlotModel> plots = new List<PlotModel>();
		private readonly Dictionary<string, Plotter> plotters = new Dictionary<string, Plotter>();
		private List<IPlotIPSampleSeries> sampleSeries;
		private Action<int> optSelected = _ => { };

		protected IAllocator allocator;

		public PlotsViewModel()
		{
			allocator = pvAllocator;
			InitChild();
		}

		protected abstract void InitChild();

		/// <summary>
		/// The plots in the order their keys first come.
		/// </summary>
		public IList<PlotModel> Plots
		{
			get { return plots; }
		}

		protected void Parameters(List<IPlotIPSampleSeries> allSeries, Dictionary<string, IPlotValueSeries> values)
		{
			sampleSeries = allSeries;
			foreach (var series in allSeries.Concat<IPlotSeries>(values.Values))
			{
				var plot = plots.FirstOrDefault(p => p.Title == series.Key);
				if (plot == null)
				{
					plot = new PlotModel { Title = series.Key };
					plot.MouseDown += OnMouseDown;
					plots.Add(plot);
				}
				series.AddTo(plot);
			}
			foreach (var value in values)
				plotters[value.Key] = value.Value.Add;
		}

		/// <summary>
		/// Adds values to the value series of that name, such as "LogsPerSample".
		/// </summary>
		public Plotter GetPlotter(string name)
		{
			return plotters[name];
		}

		public void Add(int idx, IPSample sample)
		{
			sampleSeries.ForEach(series => series.Add(idx, sample));
			plots.ForEach(plot => plot.InvalidatePlot(true));
		}

		/// <summary>
		/// Every series keeps only its last capacity points; what was drawn is dropped.
		/// </summary>
		public void UseRingBuffer(int capacity)
		{
			pvAllocator.UseRingBuffer(capacity);
			plots.ForEach(plot => plot.InvalidatePlot(true));
		}

		public void UseList()
		{
			pvAllocator.UseList();
			plots.ForEach(plot => plot.InvalidatePlot(true));
		}

		#region Selection

		public event Action<int> Selected
		{
			add { optSelected += value; }
			remove { optSelected -= value; }
		}

		public void Select(int idx)
		{
			foreach (var plot in plots)
			{
				plot.Annotations.Clear();
				plot.Annotations.Add(new LineAnnotation { Type = LineAnnotationType.Vertical, X = idx, Color = OxyColors.Black });
				plot.InvalidatePlot(false);
			}
		}

		public void Unselect()
		{
			foreach (var plot in plots)
			{
				plot.Annotations.Clear();
				plot.InvalidatePlot(false);
			}
		}

		private void OnMouseDown(object sender, OxyMouseDownEventArgs e)
		{
			if (e.ChangedButton != OxyMouseButton.Left)
				return;
			var x = ((PlotModel)sender).DefaultXAxis.InverseTransform(e.Position.X);
			optSelected((int)Math.Round(x));
		}

		#endregion
	}
}
