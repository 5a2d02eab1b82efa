/*
 * Feeds log lines holding a Unity internal profiler block through the sample filter and checks
 * what comes out. Ordinary lines pass through, and a complete block is consumed and raises one
 * sample with every stat parsed. Stat lines with unknown names are reported. A line without a stat
 * name, or a record without content, drops the block. A second start line begins the sample again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ula.Adb;
using Ula.Unity;
using Xunit;

namespace Ula.Tests
{
    public class UnityTests
    {
        /// <summary>
        /// One complete block: a start line, twelve stat lines and a dashed separator, fourteen
        /// lines in all.
        /// </summary>
        internal static readonly string[] Block =
        {
            "Android Unity internal profiler stats:",
            "cpu-player>    min:  9.8   max: 24.0   avg: 12.3",
            "cpu-ogles-drv> min:  1.2   max:  3.5   avg:  2.1",
            "cpu-waits-gpu> min:  0.1   max:  2.4   avg:  0.6",
            "msaa-resolve>  min:  0.0   max:  0.0   avg:  0.0",
            "cpu-present>   min:  0.3   max:  1.9   avg:  0.8",
            "frametime>     min: 14.6   max: 41.8   avg: 20.0",
            "draw-call #>   min:  14    max:  18    avg:  15     | batched:    21",
            "tris #>        min:  4220  max:  4380  avg:  4301   | batched:  1620",
            "verts #>       min:  3068  max:  3170  avg:  3112   | batched:  1332",
            "player-detail> physx:  0.3 animation:  0.5 culling  0.2 skinning:  0.0 batching:  0.3 render:  3.7 fixed-update-count: 1 .. 2",
            "mono-scripts>  update:  2.7   fixedUpdate:  0.4 coroutines:  0.1",
            "mono-memory>   used heap: 593920 allocated heap: 806912  max number of collections: 2 collection total duration:  4.5",
            "----------------------------------------",
        };

        private readonly IPSampleFilter filter = new IPSampleFilter();
        private readonly List<IPSample> samples = new List<IPSample>();
        private readonly List<string> unknown = new List<string>();
        private readonly DateTime time = new DateTime(2026, 12, 14, 10, 0, 0);

        public UnityTests()
        {
            // Samples and unknown stat lines arrive through events, not through Filter's return
            // value.
            filter.SampleReadyEvent += (sample, dt) => samples.Add(sample);
            filter.UnknownParameterEvent += unknown.Add;
        }

        private List<string> Filter(IEnumerable<string> lines)
        {
            var passed = new List<string>();
            foreach (var line in lines)
            {
                // Filter returns the record to pass on, or null when the line is consumed.
                var record = filter.Filter(new LogRecord(time, line));
                if (record != null)
                    passed.Add(record.content);
            }
            return passed;
        }

        [Fact]
        public void WholeBlockGivesSampleWithEveryStat()
        {
            // Only "before" and "after" pass; all fourteen block lines are consumed.
            var passed = Filter(new[] { "before" }.Concat(Block).Concat(new[] { "after" }));
            Assert.Equal(new[] { "before", "after" }, passed);
            var s = Assert.Single(samples);
            Assert.Equal((9.8, 24.0, 12.3), (s.cpu_player.min, s.cpu_player.max, s.cpu_player.avg));
            Assert.Equal(2.1, s.cpu_ogles_drv.avg);
            Assert.Equal(0.6, s.cpu_waits_gpu.avg);
            Assert.Equal(0.8, s.cpu_present.avg);
            Assert.Equal(20.0, s.frametime.avg);
            Assert.Equal((14, 18, 15, 21), (s.draw_call.min, s.draw_call.max, s.draw_call.avg, s.draw_call.batched));
            Assert.Equal((4301, 1620), (s.tris.avg, s.tris.batched));
            Assert.Equal((3112, 1332), (s.verts.avg, s.verts.batched));
            var p = s.player_detail;
            Assert.Equal((0.3, 0.5, 0.2, 0.0, 0.3, 3.7, 1, 2), (p.physx, p.animation, p.culling, p.skinning, p.batching, p.render, p.fixed_update_count_min, p.fixed_update_count_max));
            Assert.Equal((2.7, 0.4, 0.1), (s.mono_scripts.update, s.mono_scripts.fixedUpdate, s.mono_scripts.coroutines));
            var m = s.mono_memory;
            Assert.Equal((593920, 806912, 2, 4.5), (m.used_heap, m.allocated_heap, m.max_number_of_collections, m.collection_total_duration));
            // msaa-resolve is not read back here, but it is not reported as unknown either.
            Assert.Empty(unknown);
        }

        [Fact]
        public void UnknownStatLineIsReported()
        {
            // gpu-idle and a second frametime line follow cpu-player. Both are reported, so a
            // repeated known name counts as unknown too, and the block still gives one sample.
            Filter(Block.Take(2).Concat(new[] { "gpu-idle>  min: 1.0 max: 2.0 avg: 1.5", "frametime>  min: 7 max: 9 avg: 8" }).Concat(Block.Skip(2)));
            Assert.Equal(new[] { "gpu-idle>  min: 1.0 max: 2.0 avg: 1.5", "frametime>  min: 7 max: 9 avg: 8" }, unknown);
            Assert.Single(samples);
        }

        [Fact]
        public void LineWithoutNameOrRecordWithoutContentDropsTheBlock()
        {
            // A nameless line after two stats drops the block: no sample forms, and the separator
            // then passes through.
            var passed = Filter(Block.Take(3).Concat(new[] { "no stat here" }).Concat(Block.Skip(3)));
            Assert.Empty(samples);
            Assert.Contains("----------------------------------------", passed);

            Filter(Block.Take(3));
            // A record with null content while a block is open returns null and drops that block.
            Assert.Null(filter.Filter(new LogRecord((string)null)));
            // After the drop, all eleven remaining block lines pass and no sample forms.
            Assert.Equal(Block.Length - 3, Filter(Block.Skip(3)).Count);
            Assert.Empty(samples);
        }

        [Fact]
        public void SecondStartLineBeginsAfresh()
        {
            // The start line repeated after frametime restarts the sample. cpu_player from the
            // first part is gone (0), while draw calls that follow are still parsed.
            Filter(Block.Take(7).Concat(Block.Take(1)).Concat(Block.Skip(7)));
            var s = Assert.Single(samples);
            Assert.Equal(0, s.cpu_player.avg);
            Assert.Equal(15, s.draw_call.avg);
        }
    }
}
