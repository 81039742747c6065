/*
 * Chooses whether the delta must form in the candle's upper or lower half or third; Display
 * attributes give the German labels and descriptions.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using ATAS.Indicators;
using ATAS.Indicators.Technical;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.UI
{
    public enum AbsorptionDeltaZone { [Display(Name = "Obere/Untere Hälfte", Description = "Delta muss sich in der oberen/unteren Hälfte der Kerze bilden")] Half, [Display(Name = "Oberes/Unteres Drittel", Description = "Delta muss sich im oberen/unteren Drittel der Kerze bilden")] Third }
}
