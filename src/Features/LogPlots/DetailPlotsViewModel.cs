/*
 * Builds the series setup for a detailed stats plot view. Each entry pairs a key string, a display
 * title, a selector that pulls one number (or a min/max pair) out of a sample, a colour, the
 * shared allocator and a label format. The list and one extra value series are then passed
 * together to the base class through Parameters, so all setup happens inside the InitChild
 * override.
 */
using OxyPlot;
using System;
using System.Collections.Generic;
using Ula.Plots;


namespace Ula.Features.LogPlots
{
	/// <summary>
	/// Keeps no state of its own beyond the static key strings; everything it configures reaches
	/// the base class through InitChild.
	/// </summary>
	public class DetailPlotsViewModel : PlotsViewModel
	{
		//
		// keys
		//
		private static readonly string cpuKey = "cpu";
		/// <summary>
		/// Several series below reuse the same key: six series each share cpuKey and playerKey,
		/// four share scriptsKey, three share renderKey and two share memoryKey, while playerFUCKey
		/// and memoryNoCKey each have one.
		/// </summary>
		private static readonly string renderKey = "render";
		private static readonly string playerKey = "player";
		private static readonly string playerFUCKey = "playerFUC"; // fixedUpdatesPerFrame
		private static readonly string scriptsKey = "scripts";
		private static readonly string memoryKey = "memory";
		private static readonly string memoryNoCKey = "memoryNoC";
		private static readonly string logsPerSamKey = "logsPSam"; // # of logs that were parsed per sample

		//
		// InitChild
		//
		protected override void InitChild()
		{
			// The list is typed as List<IPlotIPSampleSeries> so the four series classes can sit in
			// one collection. Heap values are divided by 1024 twice and then rounded to one
			// decimal with Math.Round's default to-even rule, so 5,505,024 becomes 5.25 and then
			// 5.2. "GC total" uses scriptsKey rather than memoryKey, so it is grouped with the
			// script timings.
			var allSeries = new List<IPlotIPSampleSeries>()
			{
				new StatSeries(cpuKey, "cpu-player",    s => s.cpu_player,    OxyColors.Blue,       allocator, "{0}\n{4:0.#} ms"),
				new StatSeries(cpuKey, "cpu-ogles-drv", s => s.cpu_ogles_drv, OxyColors.Green,      allocator, "{0}\n{4:0.#} ms"),
				new StatSeries(cpuKey, "frametime",     s => s.frametime,     OxyColors.Red,        allocator, "{0}\n{4:0.#} ms"),
				new StatSeries(cpuKey, "cpu-waits-gpu", s => s.cpu_waits_gpu, OxyColors.Orange,     allocator, "{0}\n{4:0.#} ms"),
				new StatSeries(cpuKey, "msaa-resolve",  s => s.msaa_resolve,  OxyColors.Cyan,       allocator, "{0}\n{4:0.#} ms"),
				new StatSeries(cpuKey, "cpu-present",   s => s.cpu_present,   OxyColors.Magenta,    allocator, "{0}\n{4:0.#} ms"),

				new StatBatchedSeries(renderKey, "draw-call #", s => s.draw_call, OxyColors.Red,   allocator),
				new StatBatchedSeries(renderKey, "tris #",      s => s.tris,      OxyColors.Green, allocator),
				new StatBatchedSeries(renderKey, "verts #",     s => s.verts,     OxyColors.Blue,  allocator),

				new RangeSeries(playerFUCKey, "Fix Upd count", s => new RangeSeries.Range(s.player_detail.fixed_update_count_min, s.player_detail.fixed_update_count_max), OxyColors.Brown, allocator, "{0}\n{4}"),

				new ParameterSeries(playerKey, "physx",     s => s.player_detail.physx,     OxyColors.Red,     allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(playerKey, "animation", s => s.player_detail.animation, OxyColors.Green,   allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(playerKey, "culling",   s => s.player_detail.culling,   OxyColors.Orange,  allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(playerKey, "skinning",  s => s.player_detail.skinning,  OxyColors.Cyan,    allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(playerKey, "batching",  s => s.player_detail.batching,  OxyColors.Magenta, allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(playerKey, "render",    s => s.player_detail.render,    OxyColors.Blue,    allocator, "{0}\n{4:0.#}"),

				new ParameterSeries(scriptsKey, "update",      s => s.mono_scripts.update,      OxyColors.Red,     allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(scriptsKey, "fixedUpdate", s => s.mono_scripts.fixedUpdate, OxyColors.Green,   allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(scriptsKey, "coroutines",  s => s.mono_scripts.coroutines,  OxyColors.Blue,    allocator, "{0}\n{4:0.#}"),

				new ParameterSeries(scriptsKey, "GC total",         s => s.mono_memory.collection_total_duration,               OxyColors.Orange, allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(memoryKey,  "allocated heap",   s => Math.Round(s.mono_memory.allocated_heap/1024.0/1024.0, 1), OxyColors.Red,    allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(memoryKey,  "used heap",        s => Math.Round(s.mono_memory.used_heap/1024.0/1024.0, 1),      OxyColors.Green,  allocator, "{0}\n{4:0.#}"),
				new ParameterSeries(memoryNoCKey, "max # GC",       s => s.mono_memory.max_number_of_collections,               OxyColors.Blue,   allocator, "{0}\n{4:0.#}"),
			};

			// The dictionary holds one entry, keyed "LogsPerSample". Its ValueSeries takes no
			// selector and uses a dotted line, unlike the sample-driven series above, and how that
			// entry key is matched is decided by Parameters.
			Parameters(allSeries, new Dictionary<string, IPlotValueSeries>()
			{
				{ "LogsPerSample", new ValueSeries(logsPerSamKey, "logs #", OxyColors.Magenta, allocator, LineStyle.Dot, "{0}\n{4}") } // per stat
			});
		}
	}
}
