/*
 * Exposes cross-market sender and receiver options as property-grid groups whose properties read
 * and write straight through to one shared ParameterDefinitions object. The groups keep no values
 * of their own, so an edit shows up in that object at once. The receiver group builds one
 * time-window group and one candle-window group over the same object and exposes them as nested,
 * read-only sub-groups. Display Order sorts the properties within each group.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ATAS_Indikator.UI
{
    public class CrossMarketSenderGroup
    {
        /// <summary>
        /// Shared settings object. Every property of this group passes through to one of its
        /// fields, so groups built over the same object always show the same values.
        /// </summary>
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;
        /// <summary>
        /// Both arguments are stored as given with no null check, so a null p fails only when a
        /// property is first read or written.
        /// </summary>
        public CrossMarketSenderGroup(ParameterDefinitions p, Action onChange) { _p = p; _onChange = onChange; }

        [Display(Name = "Sender aktivieren", Order = 10, Description = "Schaltet Signal-Übertragung an andere Charts ein. Transformiert Chart in Signal-Broadcaster für Cross-Market-Analysen. Web-Code: 811")]
        public bool SenderAktivieren { get => _p.CrossMarketSenderAktivieren; set => _p.CrossMarketSenderAktivieren = value; }
        
    }

    public class CrossMarketZeitfensterGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;
        public CrossMarketZeitfensterGroup(ParameterDefinitions p, Action onChange) { _p = p; _onChange = onChange; }

        [Display(Name = "Zeitfenster aktiv", Order = 10, Description = "Aktiviert zeitbasierte Signal-Synchronisation. Alternative zu kerzenbasierter Synchronisation für zeitkritische Strategien. Web-Code: 831")]
        public bool Aktivieren { get => _p.CrossMarketZeitfensterAktiv; set => _p.CrossMarketZeitfensterAktiv = value; }
        
        [Display(Name = "Sekunden", Order = 20, Description = "Maximale Gültigkeitsdauer empfangener Signale in Sekunden. Verhindert veraltete Signal-Übertragungen bei zeitverzögerten Multi-Chart-Setups. Web-Code: 832")]
        public int Sekunden { get => _p.CrossMarketZeitfensterSek; set => _p.CrossMarketZeitfensterSek = value; }
    }

    public class CrossMarketKerzenfensterGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;
        public CrossMarketKerzenfensterGroup(ParameterDefinitions p, Action onChange) { _p = p; _onChange = onChange; }

        [Display(Name = "Kerzenfenster aktiv", Order = 10, Description = "Aktiviert kerzenbasierte Signal-Synchronisation. Besonders geeignet für Multi-Timeframe-Strategien mit verschiedenen Kerzenintervallen. Web-Code: 841")]
        public bool Aktivieren { get => _p.CrossMarketKerzenFensterAktivieren; set => _p.CrossMarketKerzenFensterAktivieren = value; }
        
        [Display(Name = "Anzahl Kerzen", Order = 20, Description = "Anzahl Kerzen für Signal-Gültigkeit im Empfänger. Kerzenbasierte Alternative zu Zeitfenster für Timeframe-relative Signal-Synchronisation. Web-Code: 842")]
        public int AnzahlKerzen { get => _p.CrossMarketAnzahlKerzen; set => _p.CrossMarketAnzahlKerzen = value; }
    }

    public class CrossMarketEmpfaengerGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;
        /// <summary>
        /// The sub-groups are created once in the constructor and share p and onChange with this
        /// group, so their edits land in the same ParameterDefinitions object.
        /// </summary>
        private readonly CrossMarketZeitfensterGroup _zeit;
        private readonly CrossMarketKerzenfensterGroup _kerzen;
        public CrossMarketEmpfaengerGroup(ParameterDefinitions p, Action onChange) 
        { 
            _p = p; 
            _onChange = onChange;
            _zeit = new CrossMarketZeitfensterGroup(p, onChange);
            _kerzen = new CrossMarketKerzenfensterGroup(p, onChange);
        }

        /// <summary>
        /// Order 0 puts the on switch first, ahead of the options at 5, 6, 10 and 20.
        /// </summary>
        [Display(Name = "Empfänger aktivieren", Order = 0, Description = "Schaltet Signal-Empfang von anderen Charts ein. Transformiert Chart in Signal-Subscriber für Multi-Chart-Koordination. Web-Code: 821")]
        public bool EmpfaengerAktivieren { get => _p.CrossMarketEmpfaengerAktivieren; set => _p.CrossMarketEmpfaengerAktivieren = value; }
        
        [Display(Name = "Sender handeln", Order = 5, Description = "Wenn aktiviert, handelt der Bot auch empfangene Cross-Market-Signale vom Sender-Chart zusätzlich zu eigenen Signalen. Web-Code: 822")]
        public bool SenderHandeln { get => _p.CrossMarketSenderHandeln; set => _p.CrossMarketSenderHandeln = value; }
        
        /// <summary>
        /// This is only a flag; the trend comparison its description names is not done by this
        /// class.
        /// </summary>
        [Display(Name = "Nur gleiche Trendrichtung", Order = 6, Description = "Handelt SENDER‑Signale nur, wenn Sender‑ und Empfänger‑Kanäle dieselbe Trendrichtung haben (alle aktiven Kanäle Long oder Short). Zusätzlich muss die konkrete Signalrichtung von beiden Seiten erlaubt sein. Web-Code: 823")]
        public bool NurGleicheTrendrichtung { get => _p.CrossMarketNurGleicheTrendrichtung; set => _p.CrossMarketNurGleicheTrendrichtung = value; }
        
        /// <summary>
        /// Getter-only, so the grid can edit the nested group's properties but cannot replace the
        /// group itself.
        /// </summary>
        [Display(Name = "Zeitfenster", Order = 10, Description = "Zeitbasierte Signal-Gültigkeit für Cross-Market-Empfänger. Bestimmt wie lange empfangene Signale im Zielsystem aktiv bleiben. Web-Code: 830")]
        public CrossMarketZeitfensterGroup Zeitfenster => _zeit;
        
        [Display(Name = "Kerzenfenster", Order = 20, Description = "Kerzenbasierte Signal-Gültigkeit für Cross-Market-Empfänger. Alternative zu zeitbasierter Synchronisation für Timeframe-unabhängige Koordination. Web-Code: 840")]
        public CrossMarketKerzenfensterGroup Kerzenfenster => _kerzen;
    }
}
