/*
 * Alloc takes a NewAlloc callback, which receives a list of OxyPlot data points.
 */
using System.Collections.Generic;
using OxyPlot;

namespace Ula.OP
{
   public delegate void NewAlloc(IList<DataPoint> dp);
   
   public interface IAllocator
   {
      void Alloc(NewAlloc eh);
   }
}
