/*
 * Callback type that receives one value to plot at an index.
 */
namespace Ula.Features.LogPlots
{
   public delegate void Plotter(int idx, double value);
}
