/*
 * Exposes the AND-combination signal switches as nine boolean settings, each a direct read and
 * write of the matching Und-prefixed member of the ParameterDefinitions given to the constructor.
 * It mirrors the Oder group property for property, with the same names and Order values 10 to 90,
 * but binds to the Und members rather than the Oder ones. Unlike the Oder group, it has no
 * minimum-count setting.
 */
using System; using System.ComponentModel.DataAnnotations;
namespace ATAS_Indikator.UI
{
    public class UndSignalGroup
    {
        /// <summary>
        /// The only state the properties read and write; the group keeps no copies of the flags.
        /// </summary>
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;
        /// <summary>
        /// No null checks are made; a null p surfaces as a NullReferenceException on the first
        /// property access.
        /// </summary>
        public UndSignalGroup(ParameterDefinitions p, Action onChange){_p=p;_onChange=onChange;}
        /// <summary>
        /// Order 10 sorts this entry first among the nine; the Web-Code numbers in the descriptions
        /// run from 211 to 219 here, against 251 to 259 in the Oder group.
        /// </summary>
        [Display(Name="Volumen", Order=10, Description="Erkennt außergewöhnlich hohes Handelsvolumen als Bestätigungssignal. Muss zusammen mit anderen UND-Signalen in derselben Kerze auftreten. Web-Code: 211")]
        public bool Volumen{get=>_p.UndVolumen;set{_p.UndVolumen=value;}}
        [Display(Name="Outside-POC", Order=20, Description="Identifiziert Kerzen mit maximalem Volumen im Docht statt Kerzenkörper. Zeigt Absorption oder Erschöpfung an kritischen Preisniveaus an. Web-Code: 212")]
        public bool OutsidePoc{get=>_p.UndOutsidePoc;set{_p.UndOutsidePoc=value;}}
        [Display(Name="Delta", Order=30, Description="Überwacht signifikante Bid/Ask-Delta-Werte als Indikator für institutionelle Aktivität. Schwellenwerte sind adaptiv oder fest konfigurierbar. Web-Code: 213")]
        public bool Delta{get=>_p.UndDelta;set{_p.UndDelta=value;}}
        [Display(Name="Delta Turnaround", Order=40, Description="Erkennt Umschwünge im Orderflow durch Delta-Richtungswechsel. Signalisiert potenzielle Trendwenden bei kritischen Preisniveaus. Web-Code: 214")]
        public bool DeltaTurnaroundSignal{get=>_p.UndDeltaTurnaroundSignal;set{_p.UndDeltaTurnaroundSignal=value;}}
        [Display(Name="Exhaustion", Order=50, Description="Detektiert Erschöpfungssignale durch Volumen-Ungleichgewichte zwischen Kerzenhälften. Zeigt nachlassende Kaufkraft oder Verkaufsdruck an. Web-Code: 215")]
        public bool Exhaustion{get=>_p.UndExhaustion;set{_p.UndExhaustion=value;}}
        [Display(Name="Imbalance", Order=60, Description="Analysiert Bid/Ask-Ungleichgewichte zur Erkennung von Marktdruck. Adaptive Schwellenwerte basieren auf historischen Imbalance-Mustern. Web-Code: 216")]
        public bool Imbalance{get=>_p.UndImbalance;set{_p.UndImbalance=value;}}
        [Display(Name="Absorption", Order=70, Description="Identifiziert Preisniveaus mit starker Absorption durch große Akteure. Überlegenheitsprozent bestimmt die Erkennungsempfindlichkeit. Web-Code: 217")]
        public bool Absorption{get=>_p.UndAbsorption;set{_p.UndAbsorption=value;}}
        [Display(Name="Bid/Ask Ratio", Order=80, Description="Überwacht das Verhältnis von Kauf- zu Verkaufsvolumen. Extreme Verhältnisse signalisieren potenzielle Trendwenden oder Fortsetzungen. Web-Code: 218")]
        public bool BidAskRatio{get=>_p.UndBidAskRatio;set{_p.UndBidAskRatio=value;}}
        /// <summary>
        /// Last toggle, at Order 90; this group has no entry after it.
        /// </summary>
        [Display(Name="Cumulative Delta", Order=90, Description="Summiert Delta-Werte über konfigurierbare Perioden. Reset bei Richtungswechsel verhindert falsche Signalakkumulation. Web-Code: 219")]
        public bool CumulativeDelta{get=>_p.UndCumulativeDelta;set{_p.UndCumulativeDelta=value;}}
    }
}
