/*
 * Three-level setting, Niedrig, Mittel and Hoch; its default is Niedrig (0).
 */
using ATAS.Indicators;
using ATAS.Indicators.Technical;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.UI
{
    public enum AtrEmpfindlichkeit { Niedrig, Mittel, Hoch }
}
