/*
 * Internal two-value mode, ImSender or ImEmpfaenger; its default is ImSender.
 */
using ATAS_Indikator.Rendering.Legend;

namespace ATAS_Indikator.CrossMarket
{
    internal enum KerzenZaehlerModus
    {
        ImSender,
        ImEmpfaenger,
    }
}
