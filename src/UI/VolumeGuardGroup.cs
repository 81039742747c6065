/*
 * Exposes the volume-level lock settings over a shared ParameterDefinitions instance: a master
 * switch, a tick offset, separate switches for VPOC, VAH, VAL and VWAP, a whole-value-area switch
 * and a VWAP display switch. Each property passes its value straight to one field of that instance
 * without validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

#nullable enable

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Volumensperren-Gruppe für Value Area Setup Guard.
    /// </summary>
    public class VolumeGuardGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;

        /// <summary>
        /// Stores the shared instance by reference; both arguments are taken without null checks.
        /// </summary>
        public VolumeGuardGroup(ParameterDefinitions p, Action onChange)
        {
            _p = p;
            _onChange = onChange;
        }

        [Display(Name = "Volumensperren aktivieren", Order = 10,
            Description = "🛑 **VOLUMEN-LEVEL SCHUTZ**\n\nBlockiert Handel an wichtigen Volumen-Referenzlevels der Vortagessession (VPOC, VAH, VAL, VWAP).\nGlobale Tick-Offsets ermöglichen einen Sicherheitsabstand zur Vermeidung von Whipsaws. Web-Code: 751")]
        public bool Aktivieren
        {
            get => _p.GuardVolume;
            set => _p.GuardVolume = value;
        }

        /// <summary>
        /// Kept as decimal, so fractional tick counts such as 1.5 are stored as given; no rounding
        /// or range check happens here.
        /// </summary>
        [Display(Name = "Globaler Offset (Ticks)", Order = 20, Description = "Zusätzlicher Toleranzbereich um alle Volumen-Level in Ticks. Erweitert Sperrzonen für Puffer um kritische Preisbereiche. Web-Code: 757")]
        public decimal GlobalOffsetTicks
        {
            get => _p.VolumeGlobalOffsetTicks;
            set => _p.VolumeGlobalOffsetTicks = value;
        }

        [Display(Name = "VPOC sperren", Order = 30, Description = "Blockiert Trading am Volume Point of Control der Vorsession. Verhindert Signale an der Preisebene mit höchstem Handelsvolumen. Web-Code: 752")]
        public bool PocSperre
        {
            get => _p.VolumePocSperreAktiviert;
            set => _p.VolumePocSperreAktiviert = value;
        }

        /// <summary>
        /// The VAH and VAL switches are fields separate from the whole-value-area switch, so each
        /// can be set independently of it.
        /// </summary>
        [Display(Name = "VAHigh sperren", Order = 40, Description = "Blockiert Trading am Value Area High der Vorsession. Sperrt obere Grenze des 70-Prozent-Volumenbereichs. Web-Code: 753")]
        public bool VaHighSperre
        {
            get => _p.VolumeVaHighSperreAktiviert;
            set => _p.VolumeVaHighSperreAktiviert = value;
        }

        [Display(Name = "VALow sperren", Order = 50, Description = "Blockiert Trading am Value Area Low der Vorsession. Sperrt untere Grenze des 70-Prozent-Volumenbereichs. Web-Code: 754")]
        public bool VaLowSperre
        {
            get => _p.VolumeVaLowSperreAktiviert;
            set => _p.VolumeVaLowSperreAktiviert = value;
        }

        /// <summary>
        /// Order 25 places this switch between the offset (20) and the VPOC switch (30) when the
        /// display is sorted by Order, even though it is declared after the VAL switch.
        /// </summary>
        [Display(Name = "Value Area komplett sperren", Order = 25, Description = "Blockiert gesamten Bereich zwischen VAH und VAL. Umfassendste Volumen-basierte Sperrung für maximalen Schutz. Web-Code: 756")]
        public bool ValueAreaKomplett
        {
            get => _p.VolumeValueAreaKomplettSperren;
            set => _p.VolumeValueAreaKomplettSperren = value;
        }

        [Display(Name = "VWAP sperren", Order = 70, Description = "Blockiert Trading am Volume Weighted Average Price. Verhindert Signale am volumengewichteten Durchschnittspreis der Vorsession. Web-Code: 755")]
        public bool VwapSperre
        {
            get => _p.VolumeVwapSperreAktiviert;
            set => _p.VolumeVwapSperreAktiviert = value;
        }

        /// <summary>
        /// Stores a display flag rather than a lock flag; Order 75 places it directly after the
        /// VWAP lock switch at 70.
        /// </summary>
        [Display(Name = "VWAP anzeigen", Order = 75, Description = "Zeigt die VWAP-Linie im Chart an. Volumengewichteter Durchschnittspreis zur visuellen Orientierung.")]
        public bool VwapAnzeigen
        {
            get => _p.VwapAnzeigen;
            set => _p.VwapAnzeigen = value;
        }
    }
}
