/*
 * Supplies point lists for the base class, choosing either plain lists or fixed-capacity ring
 * buffers. Each mode switch stores the matching factory delegate and then calls ReallocateAll,
 * which draws new lists through Allocation.
 */
using System;
using System.Collections.Generic;
using OxyPlot;

using Ula.Utils;

namespace Ula
{
    class PVAllocator : OP.ReAllocator
    {
        private Func<IList<DataPoint>> allocator;
        private int rbCapacity;

        public PVAllocator(int defaultRBCapacity)
        {
            UseList();
            rbCapacity = defaultRBCapacity;
        }

        private IList<DataPoint> ListAllocator()
        {
            return new List<DataPoint>();
        }

        private IList<DataPoint> RingAllocator()
        {
            return new RingBuffer<DataPoint>(rbCapacity);
        }

        public void UseRingBuffer(int capacity)
        {
            // The capacity is set before ReallocateAll because RingAllocator reads it as each
            // buffer is built.
            rbCapacity = capacity;
            allocator = RingAllocator;
            ReallocateAll();
        }

        public void UseList()
        {
            allocator = ListAllocator;
            ReallocateAll();
        }

        protected override IList<DataPoint> Allocation()
        {
            return allocator();
        }
    }
}
