/*
 * Two options, Drittel and Haelfte; the default is Drittel (0).
 */
using ATAS.Indicators;
using ATAS.Indicators.Technical;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.UI
{
    public enum PositionZone { Drittel, Haelfte }
}
