/*
 * Imbalance mode: Adaptiv, labelled as a factor, or Fix, labelled as a percentage; the default is
 * Adaptiv.
 */
using System.ComponentModel.DataAnnotations;
using ATAS.Indicators;
using ATAS.Indicators.Technical;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.UI
{
    public enum ImbalanceModus { [Display(Name = "Adaptiv (Faktor)")] Adaptiv, [Display(Name = "Fix (Prozent)")] Fix }
}
