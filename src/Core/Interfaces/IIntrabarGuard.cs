/*
 * Contract for objects fed each price update with its bar index.
 */
namespace ATAS_Indikator.Core.Interfaces
{
    public interface IIntrabarGuard { void UpdateTick(int barIndex, decimal lastPrice); }
}
