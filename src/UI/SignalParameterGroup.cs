/*
 * Groups the per-signal parameter objects so they appear as nested entries in the settings, sorted
 * by Order from 10 to 70. Each property is get-only and returns whatever ParameterDefinitions
 * holds at the moment of the read, so the group itself cannot replace any of those objects.
 */
using System.ComponentModel.DataAnnotations;
namespace ATAS_Indikator.UI
{
    public class SignalParameterGroup
    {
        /// <summary>
        /// Read only by the getters below; no parameter object is cached here, so if
        /// ParameterDefinitions replaces one, the next read shows the new object.
        /// </summary>
        private readonly ParameterDefinitions _p;
        /// <summary>
        /// Unlike the Und and Oder groups, this constructor takes no change callback.
        /// </summary>
        public SignalParameterGroup(ParameterDefinitions p) => _p = p;
        [Display(Name="Volumen Parameter", Order=10, Description="Umfassende Einstellungen für volumenbasierte Signalgenerierung. Anpassung an verschiedene Instrumente und Marktphasen möglich. Web-Code: 310")]
        public VolumeSignalParameter Volumen{get=>_p.VolumeParameter;}
        [Display(Name="Delta Parameter", Order=20, Description="Erweiterte Einstellungen für Delta-basierte Signale. Adaptive und feste Schwellenwerte für verschiedene Volatilitätsphasen verfügbar. Web-Code: 320")]
        public DeltaSignalParameter Delta{get=>_p.DeltaParameter;}
        [Display(Name="Cumulative Delta Parameter", Order=30, Description="Einstellungen für kumulative Delta-Analyse über mehrere Kerzen. Erkennt anhaltenden Orderflow-Druck und langfristige Trendstärke. Web-Code: 340")]
        public CumulativeDeltaSignalParameter CumulativeDelta{get=>_p.CumulativeDeltaParameter;}
        [Display(Name="Absorption Parameter", Order=40, Description="Detaillierte Einstellungen für Absorption-Erkennung an kritischen Preisniveaus. Identifiziert institutionelle Aktivität und Unterstützung/Widerstand. Web-Code: 350")]
        public AbsorptionSignalParameter Absorption{get=>_p.AbsorptionParameter;}
        /// <summary>
        /// The property name BidAskRatio differs from its source member BidAskVolumeRatioParameter,
        /// so search for both names when renaming either.
        /// </summary>
        [Display(Name="Bid/Ask Ratio Parameter", Order=50, Description="Einstellungen für Bid/Ask-Verhältnis-Analyse. Erkennt Ungleichgewichte zwischen Kauf- und Verkaufsinteresse im Orderbuch. Web-Code: 360")]
        public BidAskVolumeRatioSignalParameter BidAskRatio{get=>_p.BidAskVolumeRatioParameter;}
        [Display(Name="Imbalance Parameter", Order=60, Description="Umfassende Einstellungen für Orderbook-Ungleichgewichtsanalyse. Erkennt temporäre Liquiditätslücken und Marktdrucksituationen. Web-Code: 370")]
        public ImbalanceSignalParameter Imbalance{get=>_p.ImbalanceParameter;}
        [Display(Name="Exhaustion Parameter", Order=70, Description="Spezielle Einstellungen für Erschöpfungsignals durch Volumen-Asymmetrie. Erkennt nachlassende Trendstärke vor potentiellen Wendepunkten. Web-Code: 380")]
        public ExhaustionSignalParameter Exhaustion{get=>_p.ExhaustionParameter;}
    }
}
