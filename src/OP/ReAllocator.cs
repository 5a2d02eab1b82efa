using System.Collections.Generic;
using OxyPlot;

namespace Ula.OP
{
   /// <summary>
   /// Keeps every callback it has served, so that ReallocateAll can hand each a fresh point list
   /// of the kind Allocation now makes; the old points are left behind.
   /// </summary>
   public abstract class ReAllocator : IAllocator
   {
      private readonly List<NewAlloc> allocs = new List<NewAlloc>();

      public void Alloc(NewAlloc eh)
      {
         allocs.Add(eh);
         eh(Allocation());
      }

      protected void ReallocateAll()
      {
         allocs.ForEach(eh => eh(Allocation()));
      }

      protected abstract IList<DataPoint> Allocation();
   }
}
