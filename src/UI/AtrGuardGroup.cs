/*
 * Presents the ATR volatility lock settings as a settings group whose properties read and write
 * fields of a shared ParameterDefinitions instance. The group keeps no values of its own: every
 * getter and setter goes straight to that instance, so changes made here are visible to any other
 * code holding the same instance. The Display attributes supply the label, the ordering and the
 * help text for each setting.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

#nullable enable

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// ATR-basierte Volatilitäts-CoolDown Sperre.
    /// </summary>
    public class AtrGuardGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;

        /// <summary>
        /// Both arguments are stored by reference without null checks, so a null p only fails
        /// later, when a property is first read or written.
        /// </summary>
        public AtrGuardGroup(ParameterDefinitions p, Action onChange)
        {
            _p = p;
            _onChange = onChange;
        }

        [Display(Name = "ATR-Sperre aktivieren", Order = 10,
            Description = "🛡\uFE0F **ATR-VOLATILITÄTS-SCHUTZ**\n\nIntelligente Handelssperre bei extremer Marktvolatilität:\n\n🎯 **Schutz-Mechanismus:**\n• Überwacht ATR-Anstiege (Average True Range)\n• Blockiert Trading bei plötzlichen Volatilitäts-Sprüngen\n• Konfigurierbare Empfindlichkeit: 5%, 10%, 15% ATR-Anstieg\n• Zeitbasierte Sperre nach Trigger-Event\n\n⚡ **Trigger-Ereignisse:**\n• News-Releases (Fed, NFP, etc.)\n• Flash Crashes oder Spikes\n• Algorithmische Störungen\n• Unerwartete Marktbewegungen Web-Code: 711")]
        public bool Aktivieren
        {
            get => _p.GuardAtr;
            set => _p.GuardAtr = value;
        }

        /// <summary>
        /// Stored unchanged with no range check, so a zero or negative period reaches
        /// ParameterDefinitions as given.
        /// </summary>
        [Display(Name = "ATR Periode", Order = 20,
            Description = "📊 **ATR-BERECHNUNGSPERIODE**\n\nAnzahl Kerzen für Average True Range Berechnung:\n\n• **8-12 Kerzen:** Schnell, mehr Fehlalarme (Scalping)\n• **14 Kerzen:** Standard-Empfehlung (ausgewogen)\n• **20-30 Kerzen:** Glatt, weniger Fehlalarme (Swing)\n\n**Timeframe-Empfehlungen:**\n• 1-5min: 8-12 Kerzen\n• 15-60min: 14 Kerzen\n• 4h-1d: 20-30 Kerzen Web-Code: 712")]
        public int AtrPeriode
        {
            get => _p.AtrPeriod;
            set => _p.AtrPeriod = value;
        }

        /// <summary>
        /// The enum value is passed through as it is; no translation into a percentage threshold
        /// takes place in this group.
        /// </summary>
        [Display(Name = "Empfindlichkeit", Order = 30,
            Description = "⚙\uFE0F **REAKTIONSGESCHWINDIGKEIT**\n\n🟢 **Niedrig:**\n• Nur bei 15%+ ATR-Anstieg\n• Für erfahrene Trader\n\n🟡 **Mittel** (EMPFOHLEN):\n• Ab 10%+ ATR-Anstieg\n• Gute Balance Schutz/Opportunities\n\n🔴 **Hoch:**\n• Bereits ab 5%+ ATR-Anstieg\n• Maximaler Schutz, konservativ\n\n**Beispiel:** ATR 2.0 → 2.1 (5%), 2.2 (10%), 2.3 (15%) Web-Code: 713")]
        public AtrEmpfindlichkeit Empfindlichkeit
        {
            get => _p.AtrEmpfindlichkeit;
            set => _p.AtrEmpfindlichkeit = value;
        }

        /// <summary>
        /// Only the first-stage lock duration is exposed here; this setting writes
        /// AtrZeitsperreStufe1Sekunden and no other stage.
        /// </summary>
        [Display(Name = "Sperrdauer (Sekunden)", Order = 40,
            Description = "⏱\uFE0F **HANDELSSPERRE-DAUER**\n\nSekunden nach ATR-Trigger, in denen Trading blockiert wird:\n\n**Live-Trading Empfehlungen:**\n• Scalping: 30-60s\n• Daytrading: 60-120s\n• Swing: 120-300s\n\n**Zweck:** Markt 'ausatmen' lassen nach Volatilitäts-Spike. Web-Code: 714")]
        public int SperrdauerSekunden
        {
            get => _p.AtrZeitsperreStufe1Sekunden;
            set => _p.AtrZeitsperreStufe1Sekunden = value;
        }
    }
}
