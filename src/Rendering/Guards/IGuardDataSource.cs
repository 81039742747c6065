/*
 * Supplies the active GuardEntry items for rendering as a read-only list.
 */
using System.Collections.Generic;

namespace ATAS_Indikator.Rendering.Guards
{
    internal interface IGuardDataSource
    {
        IReadOnlyList<GuardEntry> GetActiveGuards();
    }
}
