namespace Ula.Unity
{
    /// <summary>
    /// One block of the internal profiler's stats. The stats are structs, so one missing from a
    /// block reads as zeros.
    /// </summary>
    public class IPSample
    {
        public struct Stat
        {
            public double min, max, avg;
        }

        public struct StatBatched
        {
            public int min, max, avg, batched;
        }

        public struct PlayerDetail
        {
            public double physx, animation, culling, skinning, batching, render;
            public int fixed_update_count_min, fixed_update_count_max;
        }

        public struct MonoScripts
        {
            public double update, fixedUpdate, coroutines;
        }

        public struct MonoMemory
        {
            public int used_heap, allocated_heap, max_number_of_collections;
            public double collection_total_duration;
        }

        public Stat cpu_player, cpu_ogles_drv, cpu_waits_gpu, msaa_resolve, cpu_present, frametime;
        public StatBatched draw_call, tris, verts;
        public PlayerDetail player_detail;
        public MonoScripts mono_scripts;
        public MonoMemory mono_memory;
    }
}
