/*
 * Holds the indicator's user settings as properties backed by private fields. Most setters clamp
 * the value where a range applies, store it only when it differs, and then report it through
 * PropertyChanged and a single owner callback. The callback is null until SetOnChangeAction
 * supplies it. That call also rebuilds the three channel objects and the seven signal-parameter
 * objects around the callback, copying their current values, so the owner must call it once after
 * construction before nested edits can reach the callback. Display attributes supply labels, group
 * paths and ordering for the settings UI. The time-window list is pruned of empty entries whenever
 * it is read or replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using ATAS.Indicators;

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Implements INotifyPropertyChanged so a bound view can react to changes by property name. The
    /// extra _onChange hook lets one owner react to any change without subscribing to individual
    /// names. Nested channel and signal-parameter objects report to that hook only after
    /// SetOnChangeAction has rebuilt them.
    /// </summary>
    public class ParameterDefinitions : INotifyPropertyChanged
    {
        /// <summary>
        /// Owner-supplied callback that runs after every change notification from this object. It
        /// stays null until SetOnChangeAction is called, so changes made earlier raise only
        /// PropertyChanged. The same delegate is handed to each rebuilt nested object, so one
        /// callback serves this object and all of them.
        /// </summary>
        private Action _onChange;

        /// <summary>
        /// Raised only from OnPropertyChanged. Nested channel and parameter objects cannot raise
        /// this instance's event, and replacing them in SetOnChangeAction raises nothing here
        /// either.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared tail of the setters. It is called only after the backing field already holds the
        /// new value, so handlers that read the property see the updated state.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke skips the event when nobody has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Runs after the event, so view bindings update before the owner's callback. Both
            // calls happen synchronously on the setter's thread. An exception thrown by a
            // PropertyChanged handler skips the callback and propagates out of the setter.
            _onChange?.Invoke();
        }

        // --- Signale UND ---
        [Display(Name = "Volumen", GroupName = "Signale|UND", Order = 10,
            Description = "Erkennt außergewöhnlich hohes Handelsvolumen als Bestätigungssignal. " +
                          "Muss zusammen mit anderen UND-Signalen in derselben Kerze auftreten. Web-Code: 211")]
        private bool _undVolumen = false;

        /// <summary>
        /// The UND flags share one rule. Each defaults to false, and its public property further
        /// down raises a notification only when the stored value actually changes. Setting a flag
        /// to its current value leaves PropertyChanged and _onChange silent.
        /// </summary>
        [Display(Name = "Outside-POC", GroupName = "Signale|UND", Order = 20,
            Description = "Identifiziert Kerzen mit maximalem Volumen im Docht statt Kerzenkörper. " +
                          "Zeigt Absorption oder Erschöpfung an kritischen Preisniveaus an. Web-Code: 212")]
        private bool _undOutsidePoc = false;

        [Display(Name = "Delta", GroupName = "Signale|UND", Order = 30,
            Description = "Überwacht signifikante Bid/Ask-Delta-Werte als Indikator für institutionelle Aktivität. " +
                          "Schwellenwerte sind adaptiv oder fest konfigurierbar. Web-Code: 213")]
        private bool _undDelta = false;

        [Display(Name = "Delta Turnaround", GroupName = "Signale|UND", Order = 40,
            Description = "Erkennt Umschwünge im Orderflow durch Delta-Richtungswechsel. " +
                          "Signalisiert potenzielle Trendwenden bei kritischen Preisniveaus. Web-Code: 214")]
        private bool _undDeltaTurnaroundSignal = false;

        [Display(Name = "Exhaustion", GroupName = "Signale|UND", Order = 50,
            Description = "Detektiert Erschöpfungssignale durch Volumen-Ungleichgewichte zwischen Kerzenhälften. " +
                          "Zeigt nachlassende Kaufkraft oder Verkaufsdruck an. Web-Code: 215")]
        private bool _undExhaustion = false;

        [Display(Name = "Imbalance", GroupName = "Signale|UND", Order = 60,
            Description = "Analysiert Bid/Ask-Ungleichgewichte zur Erkennung von Marktdruck. " +
                          "Adaptive Schwellenwerte basieren auf historischen Imbalance-Mustern. Web-Code: 216")]
        private bool _undImbalance = false;

        [Display(Name = "Absorption", GroupName = "Signale|UND", Order = 70,
            Description = "Identifiziert Preisniveaus mit starker Absorption durch große Akteure. " +
                          "Überlegenheitsprozent bestimmt die Erkennungsempfindlichkeit. Web-Code: 217")]
        private bool _undAbsorption = false;

        [Display(Name = "Bid/Ask Ratio", GroupName = "Signale|UND", Order = 80,
            Description = "Überwacht das Verhältnis von Kauf- zu Verkaufsvolumen. " +
                          "Extreme Verhältnisse signalisieren potenzielle Trendwenden oder Fortsetzungen. Web-Code: 218")]
        private bool _undBidAskRatio = false;

        [Display(Name = "Cumulative Delta", GroupName = "Signale|UND", Order = 90,
            Description = "Summiert Delta-Werte über konfigurierbare Perioden. " +
                          "Reset bei Richtungswechsel verhindert falsche Signalakkumulation. Web-Code: 219")]
        private bool _undCumulativeDelta = false;

        // --- Signale ODER ---
        [Display(Name = "Volumen", GroupName = "Signale|ODER", Order = 10,
            Description = "Eigenständiges Volumen-Signal ohne Abhängigkeit von anderen Indikatoren. " +
                          "Flexiblere Signalgenerierung als UND-Variante mit gleicher Erkennungslogik. Web-Code: 251")]
        private bool _oderVolumen = false;

        /// <summary>
        /// The ODER flags mirror the UND set one for one in display name and Order, so both groups
        /// list their signals in the same sequence. Their properties follow the same
        /// compare-then-notify pattern.
        /// </summary>
        [Display(Name = "Outside-POC", GroupName = "Signale|ODER", Order = 20,
            Description = "Unabhängige POC-Analyse für schnellere Signalreaktion. " +
                          "Identische Erkennungslogik wie UND-Version ohne Kombinationsanforderung. Web-Code: 252")]
        private bool _oderOutsidePoc = false;

        [Display(Name = "Delta", GroupName = "Signale|ODER", Order = 30,
            Description = "Standalone Delta-Analyse mit anpassbaren Schwellenwerten. " +
                          "Ermöglicht reine Orderflow-basierte Handelsentscheidungen ohne weitere Bestätigung. Web-Code: 253")]
        private bool _oderDelta = false;

        [Display(Name = "Delta Turnaround", GroupName = "Signale|ODER", Order = 40,
            Description = "Eigenständige Erkennung von Delta-Umschwüngen. " +
                          "Schnellere Signalgenerierung für zeitkritische Handelsentscheidungen. Web-Code: 254")]
        private bool _oderDeltaTurnaroundSignal = false;

        /// <summary>
        /// From Exhaustion onwards, the ODER attributes carry no Description text, only a name,
        /// group and order.
        /// </summary>
        [Display(Name = "Exhaustion", GroupName = "Signale|ODER", Order = 50)]
        private bool _oderExhaustion = false;

        [Display(Name = "Imbalance", GroupName = "Signale|ODER", Order = 60)]
        private bool _oderImbalance = false;

        [Display(Name = "Absorption", GroupName = "Signale|ODER", Order = 70)]
        private bool _oderAbsorption = false;

        [Display(Name = "Bid/Ask Ratio", GroupName = "Signale|ODER", Order = 80)]
        private bool _oderBidAskRatio = false;

        [Display(Name = "Cumulative Delta", GroupName = "Signale|ODER", Order = 90)]
        private bool _oderCumulativeDelta = false;

        /// <summary>
        /// Starts at 1, the lowest value the OderMindestsignaleProKerze setter accepts. Any smaller
        /// assignment is raised to 1.
        /// </summary>
        [Display(Name = "Mindestsignale pro Kerze", GroupName = "Signale|ODER", Order = 100)]
        private int _oderMindestsignaleProKerze = 1;

        // --- Delta in Handelsrichtung ---
        [Display(Name = "Volumen", GroupName = "Delta in Handelsrichtung", Order = 10)]
        private bool _deltaHrVolumen = false;
        /// <summary>
        /// These four flags cover only Volumen, OutsidePOC, Imbalance and Bid/Ask Ratio, a subset
        /// of the signal types listed above. Each defaults to false.
        /// </summary>
        [Display(Name = "OutsidePOC", GroupName = "Delta in Handelsrichtung", Order = 20)]
        private bool _deltaHrOutsidePoc = false;
        [Display(Name = "Imbalance", GroupName = "Delta in Handelsrichtung", Order = 30)]
        private bool _deltaHrImbalance = false;
        [Display(Name = "Bid/Ask Ratio", GroupName = "Delta in Handelsrichtung", Order = 40)]
        private bool _deltaHrBidAskRatio = false;

        // --- Signale: Signalparameter ---
        [Display(Name = "Volumen Parameter", GroupName = "Signale|Signalparameter", Order = 100)]
        public VolumeSignalParameter VolumeParameter { get; set; } = new VolumeSignalParameter();
        /// <summary>
        /// This and the neighbouring parameter objects are auto-properties created with their
        /// parameterless constructors, so they hold no callback until SetOnChangeAction replaces
        /// them. Assigning a different object from outside raises no notification, because no
        /// setter here calls OnPropertyChanged. Order 110 is left free for DeltaParameter, which is
        /// declared further down.
        /// </summary>
        [Display(Name = "Cumulative Delta Parameter", GroupName = "Signale|Signalparameter", Order = 120)]
        public CumulativeDeltaSignalParameter CumulativeDeltaParameter { get; set; } = new CumulativeDeltaSignalParameter();
        [Display(Name = "Absorption Parameter", GroupName = "Signale|Signalparameter", Order = 130)]
        public AbsorptionSignalParameter AbsorptionParameter { get; set; } = new AbsorptionSignalParameter();
        [Display(Name = "Bid/Ask Ratio Parameter", GroupName = "Signale|Signalparameter", Order = 140)]
        public BidAskVolumeRatioSignalParameter BidAskVolumeRatioParameter { get; set; } = new BidAskVolumeRatioSignalParameter();
        [Display(Name = "Imbalance Parameter", GroupName = "Signale|Signalparameter", Order = 150)]
        public ImbalanceSignalParameter ImbalanceParameter { get; set; } = new ImbalanceSignalParameter();
        [Display(Name = "Exhaustion Parameter", GroupName = "Signale|Signalparameter", Order = 160)]
        public ExhaustionSignalParameter ExhaustionParameter { get; set; } = new ExhaustionSignalParameter();

        // --- Signal Cluster ---
        private bool _signalClusterAktivieren = false;
        /// <summary>
        /// The cluster flags all start false. The master switch SignalClusterAktivieren does not
        /// reset or lock them; each is stored independently.
        /// </summary>
        private bool _signalClusterGleicheTypenZaehlen = false;
        private bool _signalClusterUnique = false;
        /// <summary>
        /// Lookback, minimum count and spacing start at the lowest values their setters accept (1,
        /// 2 and 1), so the defaults already satisfy the clamps.
        /// </summary>
        private int _signalClusterLookbackPeriode = 1;
        private int _signalClusterMindestanzahl = 2;
        /// <summary>
        /// FromArgb with three arguments builds an opaque colour (alpha 255) from red 255, green 0,
        /// blue 0. This is a System.Drawing.Color, a different type from the
        /// System.Windows.Media.Color used for HighlightYColor.
        /// </summary>
        private System.Drawing.Color _signalClusterFarbe = System.Drawing.Color.FromArgb(255, 0, 0);
        private int _signalClusterAbstand = 1;

        // --- Signale ---
        private int _pfeilAbstand = 1;
        /// <summary>
        /// Defaults to 2 ticks. Both drawing distances are kept at 1 or more by their setters:
        /// arrow spacing is capped at 50 and candle distance at 100.
        /// </summary>
        private int _abstandZuKerzen = 2;

        /// <summary>
        /// Browsable(false) hides this from property grids that honour the attribute. As a plain
        /// auto-property, it raises neither PropertyChanged nor _onChange when assigned. It
        /// defaults to CombinationMode.Single.
        /// </summary>
        [Browsable(false)]
        public CombinationMode Combination { get; set; } = CombinationMode.Single;

        // --- Logik ---
        private bool _debugLogging = false;

        // --- Signalsperren ---
        private bool _guardsAktivieren = false;
        /// <summary>
        /// Each guard flag starts false. This class stores them independently of the master switch
        /// _guardsAktivieren and enforces no dependency between them.
        /// </summary>
        private bool _guardSession = false;
        private bool _guardTime = false;
        private bool _guardAtr = false;

        // --- Zeitsperre ---
        private TimeReferenceZone _guardTimeZone = TimeReferenceZone.Exchange;
        /// <summary>
        /// Replay offset in whole hours. Its setter does no clamping, so negative offsets are
        /// stored as given.
        /// </summary>
        private int _guardTimeReplayOffsetHours = 0;
        /// <summary>
        /// Starts as an empty collection, and the GuardTimeWindows setter swaps a null assignment
        /// for a new empty one, so the setter never stores null.
        /// </summary>
        private ObservableCollection<TimeWindowEntry> _guardTimeWindows = new ObservableCollection<TimeWindowEntry>();
        private bool _guardSessionUs = false;
        /// <summary>
        /// Both session offsets start at 0 and their setters accept any int.
        /// </summary>
        private int _guardSessionUsOffset = 0;
        private bool _guardSessionEuro = false;
        private int _guardSessionEuroOffset = 0;
        private bool _guardNewsEnabled = false;
        private bool _guardNewsHighImpact = false;
        private bool _guardNewsMediumImpact = false;
        private bool _guardNewsLowImpact = false;
        /// <summary>
        /// Pre- and post-block minutes start at 0 and are not clamped, so negative values pass
        /// through unchanged.
        /// </summary>
        private int _guardNewsPreBlockMinutes = 0;
        private int _guardNewsPostBlockMinutes = 0;
        /// <summary>
        /// Defaults to the single code "US". The setter stores any string, null included, without
        /// parsing it.
        /// </summary>
        private string _guardNewsMonitoredCountries = "US";
        private string _guardNewsApiKey = string.Empty;
        /// <summary>
        /// Starts at 2, the floor enforced by the AtrPeriod setter.
        /// </summary>
        private int _atrPeriod = 2;
        private AtrEmpfindlichkeit _atrEmpfindlichkeit = AtrEmpfindlichkeit.Mittel;
        /// <summary>
        /// Starts at 5, the floor enforced by the AtrZeitsperreStufe1Sekunden setter.
        /// </summary>
        private int _atrZeitsperreStufe1Sekunden = 5;
        /// <summary>
        /// Defaults to 0 and is unclamped, like the other news timings.
        /// </summary>
        private int _guardNewsUpdateIntervalMinutes = 0;

        // --- Volumensperren ---
        private bool _guardHighlightY = false;
        private bool _guardVolume = false;
        /// <summary>
        /// A decimal, so fractional tick offsets are possible. There is no clamping, so negative
        /// values are stored too.
        /// </summary>
        private decimal _volumeGlobalOffsetTicks = 0;
        private bool _volumePocSperreAktiviert = false;
        private bool _volumeVaHighSperreAktiviert = false;
        private bool _volumeVaLowSperreAktiviert = false;
        private bool _volumeValueAreaKomplettSperren = false;
        private bool _volumeVwapSperreAktiviert = false;
        private bool _vwapAnzeigen = false;
        /// <summary>
        /// ColorConverter reads the hex string as alpha, red, green, blue, so the result is opaque
        /// red. The cast is needed because ConvertFromString returns object.
        /// </summary>
        private System.Windows.Media.Color _highlightYColor =
            (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFF0000");
        /// <summary>
        /// Defaults to Beide. Like the colour and the invert flag, it is only stored and notified
        /// here.
        /// </summary>
        private HighlightYDirection _highlightYDirection = HighlightYDirection.Beide;
        private bool _highlightYInvert = false;

        // --- Divergenz ---
        private bool _divergenceEnable = false;
        private DivergenceSensitivity _divergenceSensitivity = DivergenceSensitivity.Medium;
        /// <summary>
        /// _divergenceBlockTrades and _divergenceChannelIndependent default to true. They are the
        /// only two boolean fields in this class that start true.
        /// </summary>
        private bool _divergenceBlockTrades = true;
        private bool _divergenceOppositeSignal = false;
        private bool _divergenceChannelIndependent = true;

        // --- Cross-Market ---
        private bool _crossMarketSenderAktivieren = false;
        private bool _crossMarketEmpfaengerAktivieren = false;
        private bool _crossMarketZeitfensterAktiv = false;
        /// <summary>
        /// The window length in seconds and the candle count both start at 1, which is also the
        /// floor their setters enforce.
        /// </summary>
        private int _crossMarketZeitfensterSek = 1;
        private bool _crossMarketKerzenFensterAktivieren = false;
        private int _crossMarketAnzahlKerzen = 1;
        private bool _crossMarketSenderHandeln = false;
        private bool _crossMarketNurGleicheTrendrichtung = false;

        /// <summary>
        /// Only the three channels and DeltaParameter are created here. The other six parameter
        /// objects already come from their property initializers, which run before this constructor
        /// body. No notification is raised, because the assignments go to auto-properties rather
        /// than notifying setters.
        /// </summary>
        public ParameterDefinitions()
        {
            // Kanal1 starts with every numeric value at zero but Period, which its setter raises to
            // 2, the Period that Kanal2 and Kanal3 start at. These first instances get no callback,
            // so edits to them before SetOnChangeAction do not reach _onChange.
            Kanal1 = new ChannelSettingsNoToggle
            {
                InnerZone = 0, OuterZone = 0, Period = 0,
                StandardDeviationMultiplier = 0, SlopeTolerancePercent = 0, OnlyTradeInTrend = false
            };
            // Kanal2 and Kanal3 start disabled with identical settings. InnerZone and OuterZone
            // are not set here, so they keep the type's own defaults until SetOnChangeAction
            // copies them across.
            Kanal2 = new ChannelSettingsMinimal
            {
                Aktivieren = false, Period = 2, SlopeTolerancePercent = 0, OnlyTradeInTrend = false
            };
            Kanal3 = new ChannelSettingsMinimal
            {
                Aktivieren = false, Period = 2, SlopeTolerancePercent = 0, OnlyTradeInTrend = false
            };
            // The null first argument means no callback yet. Passing this gives the delta
            // parameter a reference back to these settings, and SetOnChangeAction keeps that
            // reference when it rebuilds the object.
            DeltaParameter = new DeltaSignalParameter(null, this);
        }

        /// <summary>
        /// Stores the callback, then replaces each channel and signal-parameter object with a new
        /// instance built with onChange and a copy of the old instance's listed values. Calling it
        /// again repeats the rebuild with the new delegate. Passing null clears _onChange and hands
        /// null to the nested constructors. Code that kept a reference to an old nested object
        /// still holds that old instance.
        /// </summary>
        public void SetOnChangeAction(Action onChange)
        {
            // Stored before the rebuild, so this object's own setters report to the same delegate
            // the nested objects receive.
            _onChange = onChange;

            // Kanal-Properties rebinden
            var oldKanal1 = Kanal1; var oldKanal2 = Kanal2; var oldKanal3 = Kanal3;
            // Old references are captured first, because each assignment overwrites the property
            // the copy reads from. Any property missing from an initializer takes the new
            // instance's default. A property added to the channel types must therefore also be
            // added here to survive the rebind.
            Kanal1 = new ChannelSettingsNoToggle(onChange)
            {
                InnerZone = oldKanal1.InnerZone, OuterZone = oldKanal1.OuterZone,
                Period = oldKanal1.Period, StandardDeviationMultiplier = oldKanal1.StandardDeviationMultiplier,
                SlopeTolerancePercent = oldKanal1.SlopeTolerancePercent, OnlyTradeInTrend = oldKanal1.OnlyTradeInTrend
            };
            // Kanal2 and Kanal3 also copy InnerZone and OuterZone, which the constructor never set
            // explicitly. Whatever the old instances hold, default or user-set, carries over.
            Kanal2 = new ChannelSettingsMinimal(onChange)
            {
                Aktivieren = oldKanal2.Aktivieren, Period = oldKanal2.Period,
                SlopeTolerancePercent = oldKanal2.SlopeTolerancePercent, OnlyTradeInTrend = oldKanal2.OnlyTradeInTrend,
                InnerZone = oldKanal2.InnerZone, OuterZone = oldKanal2.OuterZone
            };
            // Uses the same copy list as Kanal2, so both minimal channels keep matching field sets
            // after the rebind.
            Kanal3 = new ChannelSettingsMinimal(onChange)
            {
                Aktivieren = oldKanal3.Aktivieren, Period = oldKanal3.Period,
                SlopeTolerancePercent = oldKanal3.SlopeTolerancePercent, OnlyTradeInTrend = oldKanal3.OnlyTradeInTrend,
                InnerZone = oldKanal3.InnerZone, OuterZone = oldKanal3.OuterZone
            };

            // Signalparameter rebinden
            var oldVol = VolumeParameter;
            // Captured before any replacement. DeltaParameter is declared further down but takes
            // part in the same rebind.
            var oldDelta = DeltaParameter;
            var oldCumDelta = CumulativeDeltaParameter;
            var oldAbs = AbsorptionParameter;
            var oldBidAsk = BidAskVolumeRatioParameter;
            var oldImb = ImbalanceParameter;
            var oldExh = ExhaustionParameter;

            // Each new parameter object gets onChange through its constructor. Its initializer
            // then copies Name and that type's tuning values from the captured instance. Values
            // not named in the initializer are not copied.
            VolumeParameter = new VolumeSignalParameter(onChange)
            {
                Name = oldVol.Name, LookbackPeriod = oldVol.LookbackPeriod,
                VolumeFactor = oldVol.VolumeFactor, SignalPosition = oldVol.SignalPosition
            };
            // DeltaParameter is the only parameter rebuilt with a second argument, again this
            // instance, so its back-reference to these settings is preserved.
            DeltaParameter = new DeltaSignalParameter(onChange, this)
            {
                Name = oldDelta.Name, Threshold = oldDelta.Threshold,
                LookbackPeriod = oldDelta.LookbackPeriod, ThresholdMultiplier = oldDelta.ThresholdMultiplier,
                AdaptiveAutomatic = oldDelta.AdaptiveAutomatic
            };
            // Cumulative delta keeps its reset-on-direction-change flag along with its threshold
            // and lookback.
            CumulativeDeltaParameter = new CumulativeDeltaSignalParameter(onChange)
            {
                Name = oldCumDelta.Name, Threshold = oldCumDelta.Threshold,
                LookbackPeriod = oldCumDelta.LookbackPeriod, ResetOnDirectionChange = oldCumDelta.ResetOnDirectionChange
            };
            AbsorptionParameter = new AbsorptionSignalParameter(onChange)
            {
                Name = oldAbs.Name, UberlegenheitPercent = oldAbs.UberlegenheitPercent,
                KerzenZone = oldAbs.KerzenZone, AdaptiveAutomatic = oldAbs.AdaptiveAutomatic,
                ManualLookbackPeriod = oldAbs.ManualLookbackPeriod
            };
            // The bid/ask ratio parameter copies only Name, Threshold and MinVolume.
            BidAskVolumeRatioParameter = new BidAskVolumeRatioSignalParameter(onChange)
            {
                Name = oldBidAsk.Name, Threshold = oldBidAsk.Threshold, MinVolume = oldBidAsk.MinVolume
            };
            ImbalanceParameter = new ImbalanceSignalParameter(onChange)
            {
                Name = oldImb.Name, LookbackPeriod = oldImb.LookbackPeriod,
                AdaptiveFactor = oldImb.AdaptiveFactor, AdaptiveAutomatic = oldImb.AdaptiveAutomatic
            };
            // This is the last rebuild. After it, all ten nested objects have been replaced by
            // instances constructed with the current onChange.
            ExhaustionParameter = new ExhaustionSignalParameter(onChange)
            {
                Name = oldExh.Name, VolumePercent = oldExh.VolumePercent,
                AdaptiveAutomatic = oldExh.AdaptiveAutomatic, ManualLookbackPeriod = oldExh.ManualLookbackPeriod
            };
        }

        // --- Kanäle ---
        [Display(Name = "Kanal 1", GroupName = "Kanäle|Kanal 1", Order = 10,
            Description = "Primärer linearer Regressionskanal mit konfigurierbaren inneren und äußeren " +
                          "Zonen für präzise Handelssignale. Bildet die Basis aller Signalfilterungen. Web-Code: 101")]
        public ChannelSettingsNoToggle Kanal1 { get; set; }

        /// <summary>
        /// Like Kanal1, this auto-property raises no notification when replaced. Its edits reach
        /// _onChange only through the callback passed to its own constructor.
        /// </summary>
        [Display(Name = "Kanal 2", GroupName = "Kanäle|Kanal 2", Order = 20,
            Description = "Sekundärer linearer Regressionskanal mit eigener Periode und Toleranzeinstellungen. " +
                          "Optional aktivierbar für Multi-Timeframe-Analysen und Trendbestätigung. Web-Code: 102")]
        public ChannelSettingsMinimal Kanal2 { get; set; }

        [Display(Name = "Kanal 3", GroupName = "Kanäle|Kanal 3", Order = 30,
            Description = "Tertiärer linearer Regressionskanal für langfristige Trendanalyse. " +
                          "Ergänzt die Haupt- und Sekundärkanäle für umfassende Marktbewertung. Web-Code: 103")]
        public ChannelSettingsMinimal Kanal3 { get; set; }

        // --- Property-Delegationen ---
        public bool UndVolumen { get => _undVolumen; set { if (_undVolumen != value) { _undVolumen = value; OnPropertyChanged(nameof(UndVolumen)); } } }
        /// <summary>
        /// Each delegation setter compares with its backing field first, so reassigning the current
        /// value does nothing. The nameof argument keeps the reported name matching the property if
        /// it is renamed.
        /// </summary>
        public bool UndOutsidePoc { get => _undOutsidePoc; set { if (_undOutsidePoc != value) { _undOutsidePoc = value; OnPropertyChanged(nameof(UndOutsidePoc)); } } }
        public bool UndDelta { get => _undDelta; set { if (_undDelta != value) { _undDelta = value; OnPropertyChanged(nameof(UndDelta)); } } }
        public bool UndDeltaTurnaroundSignal { get => _undDeltaTurnaroundSignal; set { if (_undDeltaTurnaroundSignal != value) { _undDeltaTurnaroundSignal = value; OnPropertyChanged(nameof(UndDeltaTurnaroundSignal)); } } }
        public bool UndExhaustion { get => _undExhaustion; set { if (_undExhaustion != value) { _undExhaustion = value; OnPropertyChanged(nameof(UndExhaustion)); } } }
        public bool UndImbalance { get => _undImbalance; set { if (_undImbalance != value) { _undImbalance = value; OnPropertyChanged(nameof(UndImbalance)); } } }
        public bool UndAbsorption { get => _undAbsorption; set { if (_undAbsorption != value) { _undAbsorption = value; OnPropertyChanged(nameof(UndAbsorption)); } } }
        public bool UndBidAskRatio { get => _undBidAskRatio; set { if (_undBidAskRatio != value) { _undBidAskRatio = value; OnPropertyChanged(nameof(UndBidAskRatio)); } } }
        public bool UndCumulativeDelta { get => _undCumulativeDelta; set { if (_undCumulativeDelta != value) { _undCumulativeDelta = value; OnPropertyChanged(nameof(UndCumulativeDelta)); } } }

        /// <summary>
        /// The ODER properties mirror the UND ones above: compare first, then store and notify.
        /// </summary>
        public bool OderVolumen { get => _oderVolumen; set { if (_oderVolumen != value) { _oderVolumen = value; OnPropertyChanged(nameof(OderVolumen)); } } }
        public bool OderOutsidePoc { get => _oderOutsidePoc; set { if (_oderOutsidePoc != value) { _oderOutsidePoc = value; OnPropertyChanged(nameof(OderOutsidePoc)); } } }
        public bool OderDelta { get => _oderDelta; set { if (_oderDelta != value) { _oderDelta = value; OnPropertyChanged(nameof(OderDelta)); } } }
        public bool OderDeltaTurnaroundSignal { get => _oderDeltaTurnaroundSignal; set { if (_oderDeltaTurnaroundSignal != value) { _oderDeltaTurnaroundSignal = value; OnPropertyChanged(nameof(OderDeltaTurnaroundSignal)); } } }
        public bool OderExhaustion { get => _oderExhaustion; set { if (_oderExhaustion != value) { _oderExhaustion = value; OnPropertyChanged(nameof(OderExhaustion)); } } }
        public bool OderImbalance { get => _oderImbalance; set { if (_oderImbalance != value) { _oderImbalance = value; OnPropertyChanged(nameof(OderImbalance)); } } }
        public bool OderAbsorption { get => _oderAbsorption; set { if (_oderAbsorption != value) { _oderAbsorption = value; OnPropertyChanged(nameof(OderAbsorption)); } } }
        public bool OderBidAskRatio { get => _oderBidAskRatio; set { if (_oderBidAskRatio != value) { _oderBidAskRatio = value; OnPropertyChanged(nameof(OderBidAskRatio)); } } }
        public bool OderCumulativeDelta { get => _oderCumulativeDelta; set { if (_oderCumulativeDelta != value) { _oderCumulativeDelta = value; OnPropertyChanged(nameof(OderCumulativeDelta)); } } }
        /// <summary>
        /// The setter clamps before comparing. Assigning 0 or -5 stores 1, and assigning 0 while
        /// the value is already 1 raises nothing, because the clamped value equals the stored one.
        /// </summary>
        public int OderMindestsignaleProKerze { get => _oderMindestsignaleProKerze; set { var clamped = Math.Max(1, value); if (_oderMindestsignaleProKerze != clamped) { _oderMindestsignaleProKerze = clamped; OnPropertyChanged(nameof(OderMindestsignaleProKerze)); } } }

        /// <summary>
        /// These four setters follow the same compare-then-notify pattern. They expose the
        /// shortened _deltaHr fields under the longer Handelsrichtung names.
        /// </summary>
        public bool DeltaHandelsrichtungVolumen { get => _deltaHrVolumen; set { if (_deltaHrVolumen != value) { _deltaHrVolumen = value; OnPropertyChanged(nameof(DeltaHandelsrichtungVolumen)); } } }
        public bool DeltaHandelsrichtungOutsidePoc { get => _deltaHrOutsidePoc; set { if (_deltaHrOutsidePoc != value) { _deltaHrOutsidePoc = value; OnPropertyChanged(nameof(DeltaHandelsrichtungOutsidePoc)); } } }
        public bool DeltaHandelsrichtungImbalance { get => _deltaHrImbalance; set { if (_deltaHrImbalance != value) { _deltaHrImbalance = value; OnPropertyChanged(nameof(DeltaHandelsrichtungImbalance)); } } }
        public bool DeltaHandelsrichtungBidAskRatio { get => _deltaHrBidAskRatio; set { if (_deltaHrBidAskRatio != value) { _deltaHrBidAskRatio = value; OnPropertyChanged(nameof(DeltaHandelsrichtungBidAskRatio)); } } }

        /// <summary>
        /// Order 110 places this between Volume (100) and Cumulative Delta (120) in the
        /// Signalparameter group, although it is declared here. It has no initializer because the
        /// constructor builds it with a reference to this instance.
        /// </summary>
        [Display(Name = "Delta Parameter", GroupName = "Signale|Signalparameter", Order = 110)]
        public DeltaSignalParameter DeltaParameter { get; set; }

        // --- Signal Cluster ---
        [Display(Name = "Signal Cluster aktivieren", GroupName = "Signal Cluster", Order = 10,
            Description = "Master-Schalter für Cluster-Erkennung. Ermöglicht Aktivierung des erweiterten " +
                          "Multi-Signal-Analysesystems. Web-Code: 601")]
        public bool SignalClusterAktivieren
        {
            get => _signalClusterAktivieren;
            // Master flag only. The other cluster settings keep their values and notify on change
            // whether or not it is on.
            set { if (_signalClusterAktivieren != value) { _signalClusterAktivieren = value; OnPropertyChanged(nameof(SignalClusterAktivieren)); } }
        }

        [Display(Name = "Gleiche Signaltypen zählen", GroupName = "Signal Cluster", Order = 20)]
        public bool SignalClusterGleicheTypenZaehlen
        {
            get => _signalClusterGleicheTypenZaehlen;
            set { if (_signalClusterGleicheTypenZaehlen != value) { _signalClusterGleicheTypenZaehlen = value; OnPropertyChanged(nameof(SignalClusterGleicheTypenZaehlen)); } }
        }

        [Display(Name = "Signale nur einmal pro Cluster", GroupName = "Signal Cluster", Order = 25)]
        public bool SignalClusterUnique
        {
            get => _signalClusterUnique;
            set { if (_signalClusterUnique != value) { _signalClusterUnique = value; OnPropertyChanged(nameof(SignalClusterUnique)); } }
        }

        [Display(Name = "Lookback Periode", GroupName = "Signal Cluster", Order = 30)]
        public int SignalClusterLookbackPeriode
        {
            get => _signalClusterLookbackPeriode;
            // Floor of 1: a lookback of 0 or less is stored as 1.
            set { var clamped = Math.Max(1, value); if (_signalClusterLookbackPeriode != clamped) { _signalClusterLookbackPeriode = clamped; OnPropertyChanged(nameof(SignalClusterLookbackPeriode)); } }
        }

        [Display(Name = "Mindestanzahl der Signale", GroupName = "Signal Cluster", Order = 40)]
        public int SignalClusterMindestanzahl
        {
            get => _signalClusterMindestanzahl;
            // Floor of 2: assigning 1 stores 2, so the stored minimum is never below 2.
            set { var clamped = Math.Max(2, value); if (_signalClusterMindestanzahl != clamped) { _signalClusterMindestanzahl = clamped; OnPropertyChanged(nameof(SignalClusterMindestanzahl)); } }
        }

        [Display(Name = "Farbe", GroupName = "Signal Cluster", Order = 50)]
        public System.Drawing.Color SignalClusterFarbe
        {
            get => _signalClusterFarbe;
            // System.Drawing.Color equality compares name state as well as ARGB. Assigning a named
            // colour with the same ARGB as the stored unnamed value therefore still counts as a
            // change and notifies.
            set { if (_signalClusterFarbe != value) { _signalClusterFarbe = value; OnPropertyChanged(nameof(SignalClusterFarbe)); } }
        }

        [Display(Name = "Abstand zu Pfeilen (Ticks)", GroupName = "Signal Cluster", Order = 60)]
        public int SignalClusterAbstand
        {
            get => _signalClusterAbstand;
            // Clamped to the range 1 to 100 by the nested Max and Min. For example, 150 becomes
            // 100, and 0 or -3 becomes 1.
            set { var clamped = Math.Max(1, Math.Min(100, value)); if (_signalClusterAbstand != clamped) { _signalClusterAbstand = clamped; OnPropertyChanged(nameof(SignalClusterAbstand)); } }
        }

        // --- Signale ---
        [Display(Name = "Pfeil-Abstand (Ticks)", GroupName = "Signale", Order = 50,
            Description = "Vertikaler Abstand zwischen verschiedenen Signal-Pfeilen in Ticks. Verhindert " +
                          "Überlappung bei mehreren gleichzeitigen Signalen für bessere Lesbarkeit. Web-Code: 201")]
        public int PfeilAbstand
        {
            get => _pfeilAbstand;
            // Range 1 to 50. Assigning 80 stores 50, and assigning 80 again afterwards raises
            // nothing, since it clamps to the same 50.
            set { var clamped = Math.Max(1, Math.Min(50, value)); if (_pfeilAbstand != clamped) { _pfeilAbstand = clamped; OnPropertyChanged(nameof(PfeilAbstand)); } }
        }

        [Display(Name = "Abstand zu Kerzen (Ticks)", GroupName = "Signale", Order = 55,
            Description = "Grundabstand aller Signale zu Kerzenkörpern in Ticks. Optimiert visuelle " +
                          "Klarheit und verhindert Überlagerung von Signalen mit Preisdaten. Web-Code: 202")]
        public int AbstandZuKerzen
        {
            get => _abstandZuKerzen;
            // Range 1 to 100, twice the upper bound of PfeilAbstand.
            set { var clamped = Math.Max(1, Math.Min(100, value)); if (_abstandZuKerzen != clamped) { _abstandZuKerzen = clamped; OnPropertyChanged(nameof(AbstandZuKerzen)); } }
        }

        // --- Logik ---
        [Display(Name = "Debug Logging", GroupName = "Logik", Order = 1000,
            Description = "Aktiviert detaillierte Protokollierung aller Signalfilterungen und Guard-Aktivitäten. " +
                          "Unverzichtbar für Strategieentwicklung und Fehlerdiagnose. Web-Code: 901")]
        public bool DebugLogging
        {
            get => _debugLogging;
            // Stored and notified like any other flag. Nothing in this class reads it.
            set { if (_debugLogging != value) { _debugLogging = value; OnPropertyChanged(nameof(DebugLogging)); } }
        }

        // --- Signalsperren ---
        [Display(Name = "Signalsperren aktivieren", GroupName = "Signalsperren", Order = 10,
            Description = "Master-Schalter für alle Guard-Funktionen. Ermöglicht schnelle Deaktivierung " +
                          "aller Sperren ohne Verlust der individuellen Konfigurationen. Web-Code: 701")]
        public bool GuardsAktivieren
        {
            get => _guardsAktivieren;
            // Turning the master switch off leaves GuardSession, GuardTime, GuardAtr and the other
            // guard flags untouched. Turning it back on therefore restores the earlier guard
            // setup.
            set { if (_guardsAktivieren != value) { _guardsAktivieren = value; OnPropertyChanged(nameof(GuardsAktivieren)); } }
        }

        [Display(Name = "Session-Sperre", GroupName = "Signalsperren", Order = 20)]
        public bool GuardSession
        {
            get => _guardSession;
            set { if (_guardSession != value) { _guardSession = value; OnPropertyChanged(nameof(GuardSession)); } }
        }

        [Display(Name = "Zeitsperre", GroupName = "Signalsperren", Order = 30)]
        public bool GuardTime
        {
            get => _guardTime;
            // Order 30, while the ATR flag below uses 25, so the ATR entry sorts before this one
            // even though it is declared later.
            set { if (_guardTime != value) { _guardTime = value; OnPropertyChanged(nameof(GuardTime)); } }
        }

        [Display(Name = "ATR-Sperre", GroupName = "Signalsperren", Order = 25, Description = "Blockiert Handel bei extremer ATR-Volatilität")]
        public bool GuardAtr
        {
            get => _guardAtr;
            set { if (_guardAtr != value) { _guardAtr = value; OnPropertyChanged(nameof(GuardAtr)); } }
        }

        // --- Zeitsperre ---
        [Display(Name = "Referenz-Zeitzone", GroupName = "Signalsperren|Zeitsperre", Order = 40, Description = "Zeitbasis für die Zeitsperre: Instrument/Börse, Lokale PC-Zeit oder UTC.")]
        public TimeReferenceZone GuardTimeZone { get => _guardTimeZone; set { if (_guardTimeZone != value) { _guardTimeZone = value; OnPropertyChanged(nameof(GuardTimeZone)); } } }
        /// <summary>
        /// Unclamped: any int, including a negative hour offset, is accepted.
        /// </summary>
        [Display(Name = "Replay-Offset (h)", GroupName = "Signalsperren|Zeitsperre", Order = 41, Description = "Stundenversatz für Backtest/Replay-Daten. Live-Trading: 0 lassen.")]
        public int GuardTimeReplayOffsetHours { get => _guardTimeReplayOffsetHours; set { if (_guardTimeReplayOffsetHours != value) { _guardTimeReplayOffsetHours = value; OnPropertyChanged(nameof(GuardTimeReplayOffsetHours)); } } }
        /// <summary>
        /// Both accessors prune empty windows. The getter calls CleanupEmptyTimeWindows before
        /// returning, so just reading the property can remove items and raise CollectionChanged.
        /// The setter compares references, turns null into a new empty collection, prunes, and then
        /// notifies. Assigning the same instance again does nothing.
        /// </summary>
        [Display(Name = "Zeitfenster", GroupName = "Signalsperren|Zeitsperre", Order = 50)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public ObservableCollection<TimeWindowEntry> GuardTimeWindows { get { CleanupEmptyTimeWindows(); return _guardTimeWindows; } set { if (_guardTimeWindows != value) { _guardTimeWindows = value ?? new ObservableCollection<TimeWindowEntry>(); CleanupEmptyTimeWindows(); OnPropertyChanged(nameof(GuardTimeWindows)); } } }
        /// <summary>
        /// Removes windows whose Start and Ende are both blank or "00:00", but only when the list
        /// holds two or more entries, so a single placeholder survives. For example, [09:00–10:00,
        /// 00:00–00:00, blank–00:00] loses the last two entries. Two all-empty windows are both
        /// removed, leaving an empty list, because the count is checked only once before removal.
        /// </summary>
        private void CleanupEmptyTimeWindows()
        {
            if (_guardTimeWindows == null) return;
            if (_guardTimeWindows.Count <= 1) return;
            // ToList materialises the matches first, because removing items while the Where query
            // enumerates the collection would invalidate the enumeration. A window with Start
            // "08:00" and Ende "00:00" is kept, since both ends must be empty for removal.
            var toRemove = _guardTimeWindows.Where(w => (string.IsNullOrWhiteSpace(w.Start) || w.Start == "00:00") && (string.IsNullOrWhiteSpace(w.Ende) || w.Ende == "00:00")).ToList();
            // Each Remove raises its own CollectionChanged event on the ObservableCollection.
            foreach (var w in toRemove) _guardTimeWindows.Remove(w);
        }
        /// <summary>
        /// The session and news settings below carry no Display attribute. Their setters use the
        /// usual compare-then-notify pattern without clamping.
        /// </summary>
        public bool GuardSessionUs { get => _guardSessionUs; set { if (_guardSessionUs != value) { _guardSessionUs = value; OnPropertyChanged(nameof(GuardSessionUs)); } } }
        public int GuardSessionUsOffset { get => _guardSessionUsOffset; set { if (_guardSessionUsOffset != value) { _guardSessionUsOffset = value; OnPropertyChanged(nameof(GuardSessionUsOffset)); } } }
        public bool GuardSessionEuro { get => _guardSessionEuro; set { if (_guardSessionEuro != value) { _guardSessionEuro = value; OnPropertyChanged(nameof(GuardSessionEuro)); } } }
        public int GuardSessionEuroOffset { get => _guardSessionEuroOffset; set { if (_guardSessionEuroOffset != value) { _guardSessionEuroOffset = value; OnPropertyChanged(nameof(GuardSessionEuroOffset)); } } }
        public bool GuardNewsEnabled { get => _guardNewsEnabled; set { if (_guardNewsEnabled != value) { _guardNewsEnabled = value; OnPropertyChanged(nameof(GuardNewsEnabled)); } } }
        public bool GuardNewsHighImpact { get => _guardNewsHighImpact; set { if (_guardNewsHighImpact != value) { _guardNewsHighImpact = value; OnPropertyChanged(nameof(GuardNewsHighImpact)); } } }
        public bool GuardNewsMediumImpact { get => _guardNewsMediumImpact; set { if (_guardNewsMediumImpact != value) { _guardNewsMediumImpact = value; OnPropertyChanged(nameof(GuardNewsMediumImpact)); } } }
        public bool GuardNewsLowImpact { get => _guardNewsLowImpact; set { if (_guardNewsLowImpact != value) { _guardNewsLowImpact = value; OnPropertyChanged(nameof(GuardNewsLowImpact)); } } }
        /// <summary>
        /// Minute values are stored as given, negatives included.
        /// </summary>
        public int GuardNewsPreBlockMinutes { get => _guardNewsPreBlockMinutes; set { if (_guardNewsPreBlockMinutes != value) { _guardNewsPreBlockMinutes = value; OnPropertyChanged(nameof(GuardNewsPreBlockMinutes)); } } }
        public int GuardNewsPostBlockMinutes { get => _guardNewsPostBlockMinutes; set { if (_guardNewsPostBlockMinutes != value) { _guardNewsPostBlockMinutes = value; OnPropertyChanged(nameof(GuardNewsPostBlockMinutes)); } } }
        /// <summary>
        /// String inequality compares by value, so assigning an equal string held in a different
        /// instance raises nothing.
        /// </summary>
        public string GuardNewsMonitoredCountries { get => _guardNewsMonitoredCountries; set { if (_guardNewsMonitoredCountries != value) { _guardNewsMonitoredCountries = value; OnPropertyChanged(nameof(GuardNewsMonitoredCountries)); } } }
        public string GuardNewsApiKey { get => _guardNewsApiKey; set { if (_guardNewsApiKey != value) { _guardNewsApiKey = value; OnPropertyChanged(nameof(GuardNewsApiKey)); } } }
        [Display(Name = "ATR Periode", GroupName = "Signalsperren|ATR-Sperre", Order = 10)]
        public int AtrPeriod { get => _atrPeriod; set { var clamped = Math.Max(2, value); if (_atrPeriod != clamped) { _atrPeriod = clamped; OnPropertyChanged(nameof(AtrPeriod)); } } }
        [Display(Name = "Empfindlichkeit", GroupName = "Signalsperren|ATR-Sperre", Order = 20)]
        public AtrEmpfindlichkeit AtrEmpfindlichkeit { get => _atrEmpfindlichkeit; set { if (_atrEmpfindlichkeit != value) { _atrEmpfindlichkeit = value; OnPropertyChanged(nameof(AtrEmpfindlichkeit)); } } }
        /// <summary>
        /// Floor of 5 seconds: assigning 3 stores 5.
        /// </summary>
        [Display(Name = "Sperrdauer (Sekunden)", GroupName = "Signalsperren|ATR-Sperre", Order = 30, Description = "Dauer der Handelssperre nach ATR-Trigger.")]
        public int AtrZeitsperreStufe1Sekunden { get => _atrZeitsperreStufe1Sekunden; set { var clamped = Math.Max(5, value); if (_atrZeitsperreStufe1Sekunden != clamped) { _atrZeitsperreStufe1Sekunden = clamped; OnPropertyChanged(nameof(AtrZeitsperreStufe1Sekunden)); } } }
        /// <summary>
        /// No Display attribute and no clamping. 0 is both the default and an accepted value.
        /// </summary>
        public int GuardNewsUpdateIntervalMinutes { get => _guardNewsUpdateIntervalMinutes; set { if (_guardNewsUpdateIntervalMinutes != value) { _guardNewsUpdateIntervalMinutes = value; OnPropertyChanged(nameof(GuardNewsUpdateIntervalMinutes)); } } }

        // --- Highlight-Y-Sperre ---
        [Display(Name = "Highlight-Y-Sperre", GroupName = "Signalsperren", Order = 17)]
        public bool GuardHighlightY { get => _guardHighlightY; set { if (_guardHighlightY != value) { _guardHighlightY = value; OnPropertyChanged(nameof(GuardHighlightY)); } } }

        // --- Volumensperren ---
        [Display(Name = "Volumensperren", GroupName = "Signalsperren", Order = 31)]
        public bool GuardVolume { get => _guardVolume; set { if (_guardVolume != value) { _guardVolume = value; OnPropertyChanged(nameof(GuardVolume)); } } }
        /// <summary>
        /// A decimal compared with !=, and decimal equality ignores scale. So 1.0 and 1.00 count as
        /// equal, and assigning one over the other raises nothing.
        /// </summary>
        [Display(Name = "Globaler Offset (Ticks)", GroupName = "Signalsperren|Volumensperren", Order = 10, Description = "Sicherheitsabstand in Ticks, der auf alle Volumen-Level angewendet wird.")]
        public decimal VolumeGlobalOffsetTicks { get => _volumeGlobalOffsetTicks; set { if (_volumeGlobalOffsetTicks != value) { _volumeGlobalOffsetTicks = value; OnPropertyChanged(nameof(VolumeGlobalOffsetTicks)); } } }
        /// <summary>
        /// The POC, VA-high, VA-low and complete-value-area flags are independent booleans. This
        /// class does not make them mutually exclusive.
        /// </summary>
        [Display(Name = "VPOC-Sperre aktivieren", GroupName = "Signalsperren|Volumensperren", Order = 20)]
        public bool VolumePocSperreAktiviert { get => _volumePocSperreAktiviert; set { if (_volumePocSperreAktiviert != value) { _volumePocSperreAktiviert = value; OnPropertyChanged(nameof(VolumePocSperreAktiviert)); } } }
        [Display(Name = "VAHigh-Sperre aktivieren", GroupName = "Signalsperren|Volumensperren", Order = 30)]
        public bool VolumeVaHighSperreAktiviert { get => _volumeVaHighSperreAktiviert; set { if (_volumeVaHighSperreAktiviert != value) { _volumeVaHighSperreAktiviert = value; OnPropertyChanged(nameof(VolumeVaHighSperreAktiviert)); } } }
        [Display(Name = "VALow-Sperre aktivieren", GroupName = "Signalsperren|Volumensperren", Order = 40)]
        public bool VolumeVaLowSperreAktiviert { get => _volumeVaLowSperreAktiviert; set { if (_volumeVaLowSperreAktiviert != value) { _volumeVaLowSperreAktiviert = value; OnPropertyChanged(nameof(VolumeVaLowSperreAktiviert)); } } }
        [Display(Name = "Value Area komplett sperren", GroupName = "Signalsperren|Volumensperren", Order = 50)]
        public bool VolumeValueAreaKomplettSperren { get => _volumeValueAreaKomplettSperren; set { if (_volumeValueAreaKomplettSperren != value) { _volumeValueAreaKomplettSperren = value; OnPropertyChanged(nameof(VolumeValueAreaKomplettSperren)); } } }
        /// <summary>
        /// The VWAP lock and VWAP display have no Display attribute and are separate flags. Setting
        /// one does not change the other here.
        /// </summary>
        public bool VolumeVwapSperreAktiviert { get => _volumeVwapSperreAktiviert; set { if (_volumeVwapSperreAktiviert != value) { _volumeVwapSperreAktiviert = value; OnPropertyChanged(nameof(VolumeVwapSperreAktiviert)); } } }
        public bool VwapAnzeigen { get => _vwapAnzeigen; set { if (_vwapAnzeigen != value) { _vwapAnzeigen = value; OnPropertyChanged(nameof(VwapAnzeigen)); } } }

        // --- Highlight-Y-Farbe / Richtung ---
        [Display(Name = "Randfarbe", GroupName = "Signalsperren|Highlight-Y-Sperre", Order = 18)]
        public System.Windows.Media.Color HighlightYColor { get => _highlightYColor; set { if (_highlightYColor != value) { _highlightYColor = value; OnPropertyChanged(nameof(HighlightYColor)); } } }
        /// <summary>
        /// Defaults to Beide and notifies only when a different enum value is assigned.
        /// </summary>
        [Display(Name = "Anlaufrichtung", GroupName = "Signalsperren|Highlight-Y-Sperre", Order = 19)]
        public HighlightYDirection HighlightYDirection { get => _highlightYDirection; set { if (_highlightYDirection != value) { _highlightYDirection = value; OnPropertyChanged(nameof(HighlightYDirection)); } } }

        /// <summary>
        /// Stored independently of the colour and direction settings. Toggling it raises one
        /// notification and changes nothing else here.
        /// </summary>
        [Display(Name = "Invertieren", GroupName = "Signalsperren|Highlight-Y-Sperre", Order = 21, Description = "Blockiert den Handel außerhalb der Highlight-Y-Zonen statt innerhalb.")]
        public bool HighlightYInvert { get => _highlightYInvert; set { if (_highlightYInvert != value) { _highlightYInvert = value; OnPropertyChanged(nameof(HighlightYInvert)); } } }

        [Display(Name = "Delta-Divergenz aktiv", GroupName = "Divergenz", Order = 0)]
        public bool DivergenceEnable { get => _divergenceEnable; set { if (_divergenceEnable != value) { _divergenceEnable = value; OnPropertyChanged(nameof(DivergenceEnable)); } } }

        /// <summary>
        /// The enum value is stored as given, with Medium as the initial choice.
        /// </summary>
        [Display(Name = "Empfindlichkeit", GroupName = "Divergenz", Order = 1)]
        public DivergenceSensitivity DivergenceSensitivity { get => _divergenceSensitivity; set { if (_divergenceSensitivity != value) { _divergenceSensitivity = value; OnPropertyChanged(nameof(DivergenceSensitivity)); } } }

        [Display(Name = "Trades blockieren", GroupName = "Divergenz", Order = 2, Description = "Blockiert Signale in Divergenz-Richtung")]
        public bool DivergenceBlockTrades { get => _divergenceBlockTrades; set { if (_divergenceBlockTrades != value) { _divergenceBlockTrades = value; OnPropertyChanged(nameof(DivergenceBlockTrades)); } } }

        /// <summary>
        /// Independent of DivergenceBlockTrades. Both may be on at once, since neither setter
        /// touches the other.
        /// </summary>
        [Display(Name = "Gegenrichtung signalisieren", GroupName = "Divergenz", Order = 3, Description = "Erzeugt optional ein eigenes Umkehr-Signal")]
        public bool DivergenceOppositeSignal { get => _divergenceOppositeSignal; set { if (_divergenceOppositeSignal != value) { _divergenceOppositeSignal = value; OnPropertyChanged(nameof(DivergenceOppositeSignal)); } } }

        [Display(Name = "Kanalunabhängig", GroupName = "Divergenz", Order = 4, Description = "Wenn aktiv, werden Divergenz-Signale nicht anhand der LRC-Kanäle gefiltert.")]
        public bool DivergenceChannelIndependent { get => _divergenceChannelIndependent; set { if (_divergenceChannelIndependent != value) { _divergenceChannelIndependent = value; OnPropertyChanged(nameof(DivergenceChannelIndependent)); } } }

        /// <summary>
        /// Negative Order values (-100 and -90) sort these two switches before any setting with
        /// Order 0 or higher.
        /// </summary>
        [Display(Name = "Als Sender", GroupName = "Cross-Market|Sender", Order = -100)]
        public bool CrossMarketSenderAktivieren { get => _crossMarketSenderAktivieren; set { if (_crossMarketSenderAktivieren != value) { _crossMarketSenderAktivieren = value; OnPropertyChanged(nameof(CrossMarketSenderAktivieren)); } } }
        [Display(Name = "Empfänger aktivieren", GroupName = "Cross-Market|Empfänger", Order = -90)]
        public bool CrossMarketEmpfaengerAktivieren { get => _crossMarketEmpfaengerAktivieren; set { if (_crossMarketEmpfaengerAktivieren != value) { _crossMarketEmpfaengerAktivieren = value; OnPropertyChanged(nameof(CrossMarketEmpfaengerAktivieren)); } } }
        [Display(Name = "Zeitfenster aktiv", GroupName = "Cross-Market|Empfänger|Zeitfenster", Order = 10)]
        public bool CrossMarketZeitfensterAktiv { get => _crossMarketZeitfensterAktiv; set { if (_crossMarketZeitfensterAktiv != value) { _crossMarketZeitfensterAktiv = value; OnPropertyChanged(nameof(CrossMarketZeitfensterAktiv)); } } }
        /// <summary>
        /// Floor of 1 second: assigning 0 stores 1.
        /// </summary>
        [Display(Name = "Sekunden", GroupName = "Cross-Market|Empfänger|Zeitfenster", Order = 20)]
        public int CrossMarketZeitfensterSek { get => _crossMarketZeitfensterSek; set { var clamped = Math.Max(1, value); if (_crossMarketZeitfensterSek != clamped) { _crossMarketZeitfensterSek = clamped; OnPropertyChanged(nameof(CrossMarketZeitfensterSek)); } } }
        [Display(Name = "Kerzenfenster aktiv", GroupName = "Cross-Market|Empfänger|Kerzenfenster", Order = 10)]
        public bool CrossMarketKerzenFensterAktivieren { get => _crossMarketKerzenFensterAktivieren; set { if (_crossMarketKerzenFensterAktivieren != value) { _crossMarketKerzenFensterAktivieren = value; OnPropertyChanged(nameof(CrossMarketKerzenFensterAktivieren)); } } }
        /// <summary>
        /// Floor of 1 candle: assigning 0 or a negative count stores 1.
        /// </summary>
        [Display(Name = "Anzahl Kerzen", GroupName = "Cross-Market|Empfänger|Kerzenfenster", Order = 20)]
        public int CrossMarketAnzahlKerzen { get => _crossMarketAnzahlKerzen; set { var clamped = Math.Max(1, value); if (_crossMarketAnzahlKerzen != clamped) { _crossMarketAnzahlKerzen = clamped; OnPropertyChanged(nameof(CrossMarketAnzahlKerzen)); } } }
        /// <summary>
        /// No Display attribute and no clamping. Both of these flags default to false.
        /// </summary>
        public bool CrossMarketSenderHandeln { get => _crossMarketSenderHandeln; set { if (_crossMarketSenderHandeln != value) { _crossMarketSenderHandeln = value; OnPropertyChanged(nameof(CrossMarketSenderHandeln)); } } }
        public bool CrossMarketNurGleicheTrendrichtung { get => _crossMarketNurGleicheTrendrichtung; set { if (_crossMarketNurGleicheTrendrichtung != value) { _crossMarketNurGleicheTrendrichtung = value; OnPropertyChanged(nameof(CrossMarketNurGleicheTrendrichtung)); } } }
        /// <summary>
        /// Declared next to its property rather than with the other fields, and starts at 1.
        /// </summary>
        private int _supraClusterTickOffset = 1;
        /// <summary>
        /// Unlike the other setters, this one clamps at 0 and then notifies on every assignment,
        /// even when the clamped value equals the stored one. Assigning 1 twice therefore raises
        /// PropertyChanged and _onChange twice.
        /// </summary>
        [Display(Name = "Tick-Offset", GroupName = "Supra Cluster", Order = 47, Description = "Vertikaler Abstand des Supra-Symbols in Ticks über dem Cluster-Pfeil.")]
        public int SupraClusterTickOffset { get => _supraClusterTickOffset; set { _supraClusterTickOffset = Math.Max(0, value); OnPropertyChanged(nameof(SupraClusterTickOffset)); } }
    }
}
