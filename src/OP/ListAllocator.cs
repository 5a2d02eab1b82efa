/*
 * Hands each requested allocation a new, empty list of OxyPlot data points through the given
 * callback, using one shared instance.
 */
using System.Collections.Generic;

namespace Ula.OP
{
    public class ListAllocator : IAllocator
    {
        public static readonly ListAllocator instance = new ListAllocator();
        private ListAllocator() { }
        public void Alloc(NewAlloc eh)
        {
            eh(new List<OxyPlot.DataPoint>());
        }
    }
}
