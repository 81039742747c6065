/*
 * Exposes the OR-combination signal switches and a minimum signal count as settings properties,
 * each reading and writing a matching Oder-prefixed member of the ParameterDefinitions passed to
 * the constructor. The group holds no values of its own, so any change made through it is a change
 * to that object and is visible to every other reader of it. Display attributes supply the label,
 * the tooltip text and the Order used to sort entries, with Orders running from 10 to 100 in steps
 * of 10.
 */
using System; using System.ComponentModel.DataAnnotations;
namespace ATAS_Indikator.UI
{
    public class OderSignalGroup
    {
        /// <summary>
        /// Backing store for every property below; being readonly, it is never replaced after
        /// construction.
        /// </summary>
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;
        /// <summary>
        /// Neither argument is checked for null; a null p fails only later, with a
        /// NullReferenceException, when a property is first read or written.
        /// </summary>
        public OderSignalGroup(ParameterDefinitions p, Action onChange){_p=p;_onChange=onChange;}
        /// <summary>
        /// The Order gaps of 10 leave room to insert a new entry between two existing ones without
        /// renumbering the rest.
        /// </summary>
        [Display(Name="Volumen", Order=10, Description="Eigenständiges Volumen-Signal ohne Abhängigkeit von anderen Indikatoren. Flexiblere Signalgenerierung als UND-Variante mit gleicher Erkennungslogik. Web-Code: 251")]
        public bool Volumen{get=>_p.OderVolumen;set{_p.OderVolumen=value;}}
        [Display(Name="Outside-POC", Order=20, Description="Unabhängige POC-Analyse für schnellere Signalreaktion. Identische Erkennungslogik wie UND-Version ohne Kombinationsanforderung. Web-Code: 252")]
        public bool OutsidePoc{get=>_p.OderOutsidePoc;set{_p.OderOutsidePoc=value;}}
        [Display(Name="Delta", Order=30, Description="Standalone Delta-Analyse mit anpassbaren Schwellenwerten. Ermöglicht reine Orderflow-basierte Handelsentscheidungen ohne weitere Bestätigung. Web-Code: 253")]
        public bool Delta{get=>_p.OderDelta;set{_p.OderDelta=value;}}
        [Display(Name="Delta Turnaround", Order=40, Description="Eigenständige Erkennung von Delta-Umschwüngen. Schnellere Signalgenerierung für zeitkritische Handelsentscheidungen. Web-Code: 254")]
        public bool DeltaTurnaroundSignal{get=>_p.OderDeltaTurnaroundSignal;set{_p.OderDeltaTurnaroundSignal=value;}}
        [Display(Name="Exhaustion", Order=50, Description="Unabhängige Erschöpfungsanalyse ohne Kombinationslogik. Direkte Signalgenerierung bei Volumen-Ungleichgewichten zwischen Kerzenhälften. Web-Code: 255")]
        public bool Exhaustion{get=>_p.OderExhaustion;set{_p.OderExhaustion=value;}}
        [Display(Name="Imbalance", Order=60, Description="Standalone Imbalance-Detektion mit adaptiven Schwellenwerten. Ermöglicht reine Mikrostruktur-basierte Handelssignale. Web-Code: 256")]
        public bool Imbalance{get=>_p.OderImbalance;set{_p.OderImbalance=value;}}
        [Display(Name="Absorption", Order=70, Description="Eigenständige Absorption-Analyse für institutionelle Aktivitätserkennung. Flexible Konfiguration ohne Abhängigkeit von anderen Signaltypen. Web-Code: 257")]
        public bool Absorption{get=>_p.OderAbsorption;set{_p.OderAbsorption=value;}}
        [Display(Name="Bid/Ask Ratio", Order=80, Description="Unabhängige Ratio-Analyse für Marktdruck-Bewertung. Schnelle Reaktion auf Bid/Ask-Ungleichgewichte ohne Kombinationslogik. Web-Code: 258")]
        public bool BidAskRatio{get=>_p.OderBidAskRatio;set{_p.OderBidAskRatio=value;}}
        /// <summary>
        /// Last of the nine boolean toggles; Order 90 places it just before the count setting at
        /// Order 100.
        /// </summary>
        [Display(Name="Cumulative Delta", Order=90, Description="Standalone kumulative Delta-Analyse. Eigenständige Trendstärke-Bewertung ohne Abhängigkeit von anderen Signalquellen. Web-Code: 259")]
        public bool CumulativeDelta{get=>_p.OderCumulativeDelta;set{_p.OderCumulativeDelta=value;}}
        /// <summary>
        /// Written through unchanged; OderMindestsignaleProKerze raises zero or negative numbers to 1
        /// and keeps very large numbers as entered. Whatever reads it must cope with a count above
        /// the nine toggles above. For example, 10 can never be met by nine signals.
        /// </summary>
        [Display(Name="Mindestsignale pro Kerze", Order=100, Description="Bestimmt die erforderliche Anzahl gleichzeitiger ODER-Signale. Höhere Werte erhöhen Signalqualität, reduzieren aber Häufigkeit. Web-Code: 260")]
        public int MindestsignaleProKerze{get=>_p.OderMindestsignaleProKerze;set{_p.OderMindestsignaleProKerze=value;}}
    }
}
