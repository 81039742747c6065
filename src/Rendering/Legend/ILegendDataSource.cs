/*
 * Supplies the currently active LegendEntry items as a read-only list.
 */
using System.Collections.Generic;

namespace ATAS_Indikator.Rendering.Legend
{
    internal interface ILegendDataSource
    {
        IReadOnlyList<LegendEntry> GetActiveEntries();
    }
}
