/*
 * How conditions combine: Single, And requiring all, or Or accepting any; Display attributes give
 * the German UI labels.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using System.Windows;
using ATAS.Indicators;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;
using ATAS.Indicators.Technical;

namespace ATAS_Indikator.UI
{
    public enum CombinationMode { [Display(Name = "Einzeln")] Single, [Display(Name = "UND (alle)")] And, [Display(Name = "ODER (beliebig)")] Or }
}
