/*
 * Candle region a volume signal refers to, with eight choices: whole candle, body, each wick, each
 * half, high/low, and AutoDocht, which is labelled as trend-dependent. Display attributes give the
 * labels, and the default is GanzeKerze.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using ATAS.Indicators;
using ATAS.Indicators.Technical;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.UI
{
    public enum VolumenSignalPosition { [Display(Name = "Ganze Kerze")] GanzeKerze, [Display(Name = "Kerzenkörper")] Kerzenkoerper, [Display(Name = "Oberer Docht")] ObererDocht, [Display(Name = "Unterer Docht")] UntererDocht, [Display(Name = "Obere Hälfte")] ObereHaelfte, [Display(Name = "Untere Hälfte")] UntereHaelfte, [Display(Name = "Kerzenhoch / Kerzentief")] KerzenhochTief, [Display(Name = "Automatischer Docht (trendabhängig)")] AutoDocht }
}
