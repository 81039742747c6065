/*
 * Defines per-channel settings with defaults, sorted by Display Order, and a variant that hides
 * the two zone values and pins them to zero.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ATAS_Indikator.UI
{
    public class ChannelSettings
    {
        public bool Aktivieren { get; set; } = true;

        [Display(Name = "Innere Zone (Ticks)", Order = 1)]
        public int InnerZone { get; set; } = -6;

        [Display(Name = "Äußere Zone (Ticks)", Order = 2)]
        public int OuterZone { get; set; } = 12;

        [Display(Name = "Periode", Order = 3)]
        public int Period { get; set; } = 50;

        [Display(Name = "Steigungstoleranz %", Order = 4)]
        public decimal SlopeTolerancePercent { get; set; } = 0.1m;

        [Display(Name = "Nur im Trend handeln", Order = 5)]
        public bool OnlyTradeInTrend { get; set; } = false;
        
        [Display(Name = "Kanallinien ausblenden", Order = 6)]
        public bool KanalLinienAusblenden { get; set; } = false;
    }

    /// <summary>
    /// Lets a property grid expand an instance into its child properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ChannelSettingsNoZone : ChannelSettings
    {
        /// <summary>
        /// The new keyword only hides the base property: reads here give 0 and writes are dropped,
        /// while a ChannelSettings-typed reference still sees the base value.
        /// </summary>
        [Browsable(false)]
        public new int InnerZone { get => 0; set { } }
        [Browsable(false)]
        public new int OuterZone { get => 0; set { } }
    }
}
