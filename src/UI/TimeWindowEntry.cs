using System.ComponentModel.DataAnnotations;

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// One blocking window of the time guard, e.g. "9:30" to "10:00"; a start after the end wraps
    /// past midnight.
    /// </summary>
    public class TimeWindowEntry
    {
        [Display(Name = "Start", Order = 10)]
        public string Start { get; set; } = "00:00";

        [Display(Name = "Ende", Order = 20)]
        public string Ende { get; set; } = "00:00";
    }
}
