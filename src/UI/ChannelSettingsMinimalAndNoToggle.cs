/*
 * Holds user-editable settings for regression channels in two notifying classes: a reduced set for
 * additional channels and a full set with zone, width, trend and display options. Each notifying
 * setter compares the input with the stored value, applies any clamp or range check, stores it,
 * and then calls OnPropertyChanged. OnPropertyChanged raises PropertyChanged and afterwards
 * invokes the optional callback handed to the constructor. Writing an unchanged value raises
 * nothing. In ChannelSettingsNoToggle, Deaktivieren swaps the zone fields to fixed values and
 * later restores the pair saved when it was switched on, so zone edits and deactivation affect
 * each other.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ATAS_Indikator.UI;

/// <summary>
/// Reduced channel settings with five properties shown in the property grid, each of which notifies
/// only on a real change. Here the zones are plain hidden auto-properties with fixed defaults
/// instead of editable notifying values.
/// </summary>
public class ChannelSettingsMinimal : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Callback run after every PropertyChanged raise. It stays null when the parameterless
    /// constructor is used, so in that case only the event reports changes.
    /// </summary>
    private readonly Action _onChange;
    private bool _aktivieren = false;
    /// <summary>
    /// Starts at 2, which is the lowest value the Period setter accepts.
    /// </summary>
    private int _period = 2;
    private decimal _slopeTolerancePercent = default(decimal);
    private bool _onlyTradeInTrend = false;
    private bool _kanalLinienAusblenden = false;

    /// <summary>
    /// A plain `new ChannelSettingsMinimal()` binds to this overload rather than to the one with
    /// the optional argument, so no callback is stored.
    /// </summary>
    public ChannelSettingsMinimal() { }

    public ChannelSettingsMinimal(Action onChange = null) => _onChange = onChange;

    /// <summary>
    /// Event handlers run before the callback, and each changed property triggers exactly one
    /// callback call through this method.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        _onChange?.Invoke();
    }

    [Display(
        Name = "Aktivieren",
        Order = 1,
        Description =
            "Schaltet den Kanal ein oder aus. Deaktivierte Kanäle werden nicht in Signalfilterungen berücksichtigt. Web-Code: 121")]
    public bool Aktivieren
    {
        get => _aktivieren;
        set
        {
            if (_aktivieren != value)
            {
                _aktivieren = value;
                OnPropertyChanged(nameof(Aktivieren));
            }
        }
    }

    [Display(
        Name = "Periode",
        Order = 2,
        Description =
            "Anzahl Kerzen für Regressionsberechnung des zweiten/dritten Kanals. Typischerweise länger als Kanal 1 für übergeordnete Trendanalyse. Web-Code: 124")]
    public int Period
    {
        get => _period;
        set
        {
            // Values below 2 are raised to 2. Setting 0 or -5 stores 2, and if Period is already
            // 2, no notification is raised.
            var corrected = Math.Max(2, value);
            if (_period != corrected)
            {
                _period = corrected;
                OnPropertyChanged(nameof(Period));
            }
        }
    }

    [Display(Name = "Steigungstoleranz %", Order = 3, Description =
        "Prozentuale Toleranz für Trend-Range-Unterscheidung des zweiten/dritten Kanals. Kann abweichend von Kanal 1 konfiguriert werden. Web-Code: 125")]
    public decimal SlopeTolerancePercent
    {
        get => _slopeTolerancePercent;
        set
        {
            // No range check is made, so a zero or negative tolerance is stored as given.
            if (_slopeTolerancePercent != value)
            {
                _slopeTolerancePercent = value;
                OnPropertyChanged(nameof(SlopeTolerancePercent));
            }
        }
    }

    [Display(Name = "Nur im Trend handeln", Order = 4, Description =
        "Erzwingt Trendbedingung für zweiten/dritten Kanal. Signale werden nur bei gleichzeitiger Trendrichtung aller aktiven Kanäle generiert. Web-Code: 126")]
    public bool OnlyTradeInTrend
    {
        get => _onlyTradeInTrend;
        set
        {
            if (_onlyTradeInTrend != value)
            {
                _onlyTradeInTrend = value;
                OnPropertyChanged(nameof(OnlyTradeInTrend));
            }
        }
    }

    [Display(Name = "Kanallinien ausblenden", Order = 5, Description =
        "Zeigt nur gefüllte Kanalbereiche ohne Randlinien für Kanal 2/3. Reduziert visuelle Komplexität bei Multi-Kanal-Setups. Web-Code: 127")]
    public bool KanalLinienAusblenden
    {
        get => _kanalLinienAusblenden;
        set
        {
            if (_kanalLinienAusblenden != value)
            {
                _kanalLinienAusblenden = value;
                OnPropertyChanged(nameof(KanalLinienAusblenden));
            }
        }
    }

    /// <summary>
    /// Hidden from the property grid and not notifying: writes to these raise neither
    /// PropertyChanged nor the callback. The defaults -6 and 12 differ from the zero defaults in
    /// ChannelSettingsNoToggle.
    /// </summary>
    [Browsable(false)] public int InnerZone { get; set; } = -6;
    [Browsable(false)] public int OuterZone { get; set; } = 12;
}

/// <summary>
/// Full channel settings covering zones, period, width multiplier, trend filters, deactivation and
/// display options, all notifying through one OnPropertyChanged.
/// </summary>
public class ChannelSettingsNoToggle : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    private readonly Action _onChange;
    /// <summary>
    /// Zones start at 0 and accept any int, negative values included. Only Deaktivieren writes
    /// these fields outside their own setters.
    /// </summary>
    private int _innerZone = default(int);
    private int _outerZone = default(int);
    private int _period = 2;
    private decimal _slopeTolerancePercent = default(decimal);
    private bool _onlyTradeInTrend = false;
    private decimal _standardDeviationMultiplier = default(decimal);
    private bool _allowCounterTrendSignals = false;
    private bool _deaktivieren = false;
    private int _kanalTransparenz = default(int);
    private bool _kanalLinienAusblenden = false;
    /// <summary>
    /// Zone values saved when Deaktivieren turns on and written back when it turns off. They stay 0
    /// until the first deactivation, so turning it off without ever turning it on has no earlier
    /// pair to restore.
    /// </summary>
    private int _originalInnerZone = default(int);
    private int _originalOuterZone = default(int);

    public ChannelSettingsNoToggle() { }

    public ChannelSettingsNoToggle(Action onChange = null) => _onChange = onChange;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        _onChange?.Invoke();
    }
    
    [Display(Name = "Innere Zone (Ticks)", Order = 1, Description =
        "Definiert den inneren Handelsbereich in Ticks vom Regressionskanal. Negative Werte bewegen die Zone zur Kanalmitte, positive Werte erweitern sie nach außen. Web-Code: 111")]
    public int InnerZone
    {
        get => _innerZone;
        set
        {
            if (_innerZone != value)
            {
                _innerZone = value;
                OnPropertyChanged(nameof(InnerZone));
            }
        }
    }

    [Display(Name = "Äußere Zone (Ticks)", Order = 2, Description =
        "Bestimmt die äußere Begrenzung des Handelskanals in Ticks. Signale werden nur zwischen innerer und äußerer Zone generiert. Web-Code: 112")]
    public int OuterZone
    {
        get => _outerZone;
        set
        {
            if (_outerZone != value)
            {
                _outerZone = value;
                OnPropertyChanged(nameof(OuterZone));
            }
        }
    }

    [Display(Name = "Periode", Order = 3, Description =
        "Anzahl Kerzen für die Regressionsberechnung. Längere Perioden erzeugen stabilere Kanäle, kürzere reagieren schneller auf Preisänderungen. Web-Code: 113")]
    public int Period
    {
        get => _period;
        set
        {
            // Clamped to at least 2 in the same way; for example, an input of 1 stores 2.
            var corrected = Math.Max(2, value);
            if (_period != corrected)
            {
                _period = corrected;
                OnPropertyChanged(nameof(Period));
            }
        }
    }

    [Display(Name = "Standardabweichung Multiplikator", Order = 4, Description =
        "Faktor für Kanalbreite basierend auf Standardabweichung. Höhere Werte erzeugen breitere Kanäle mit weniger Berührungen. Web-Code: 114")]
    public decimal StandardDeviationMultiplier
    {
        get => _standardDeviationMultiplier;
        set
        {
            // No lower bound: the default 0 and negative multipliers are stored unchanged.
            if (_standardDeviationMultiplier != value)
            {
                _standardDeviationMultiplier = value;
                OnPropertyChanged(nameof(StandardDeviationMultiplier));
            }
        }
    }

    [Display(Name = "Steigungstoleranz %", Order = 5, Description =
        "Prozentuale Toleranz zur Unterscheidung zwischen Trend und Range-Markt. Niedrige Werte erkennen bereits geringe Trends als Richtung. Web-Code: 115")]
    public decimal SlopeTolerancePercent
    {
        get => _slopeTolerancePercent;
        set
        {
            if (_slopeTolerancePercent != value)
            {
                _slopeTolerancePercent = value;
                OnPropertyChanged(nameof(SlopeTolerancePercent));
            }
        }
    }

    [Display(Name = "Nur im Trend handeln", Order = 6, Description =
        "Blockiert alle Signale in Range-Märkten basierend auf der Steigungstoleranz. Erhöht Signalqualität bei trendenden Märkten deutlich. Web-Code: 116")]
    public bool OnlyTradeInTrend
    {
        get => _onlyTradeInTrend;
        set
        {
            if (_onlyTradeInTrend != value)
            {
                _onlyTradeInTrend = value;
                OnPropertyChanged(nameof(OnlyTradeInTrend));
            }
        }
    }

    [Display(Name = "Gegenläufige Signale erlauben", Order = 7, Description =
        "🔄 **CONTRA-TREND SIGNALE**\n\nSignale entgegen der Haupttrendrichtung des Kanals:\n\n✅ **AKTIVIERT:**\n• Reversal-Signale an Kanalextremen\n• Mean-Reversion-Trading\n• Long-Signale auch bei Abwärtstrend\n• Short-Signale auch bei Aufwärtstrend\n• Höhere Signal-Anzahl\n\n❌ **DEAKTIVIERT (Empfohlen):**\n• Nur Trend-folgende Signale\n• Reduzierte Signal-Anzahl\n• Höhere Trefferquote\n• Konsistente Trend-Strategie\n\n🎯 **Verwendung:**\n• Für erfahrene Mean-Reversion-Trader\n• In stark ranging Märkten\n• Kombiniert mit enger Stop-Loss-Strategie\n\n⚠️ **Risiko:** Contra-Trend-Trading hat höhere Verlustwahrscheinlichkeit\n\n💡 **Empfehlung:** Für Anfänger deaktiviert lassen Web-Code: 117")]
    public bool AllowCounterTrendSignals
    {
        get => _allowCounterTrendSignals;
        set
        {
            if (_allowCounterTrendSignals != value)
            {
                _allowCounterTrendSignals = value;
                OnPropertyChanged(nameof(AllowCounterTrendSignals));
            }
        }
    }

    [Display(Name = "Kanal deaktivieren", Order = 5, Description =
        "Temporäre Deaktivierung des Kanals ohne Löschung der Einstellungen. Ermöglicht schnelles Ein-/Ausschalten für Testzwecke. Web-Code: 118")]
    public bool Deaktivieren
    {
        get => _deaktivieren;
        set
        {
            if (_deaktivieren != value)
            {
                _deaktivieren = value;
                // Turning on saves the current zones and replaces them with 1 and 50 by writing
                // the fields directly, which bypasses the zone setters' change checks. Example:
                // inner -6 and outer 12 become 1 and 50, and the pair (-6, 12) is saved.
                if (value)
                {
                    _originalInnerZone = _innerZone;
                    _originalOuterZone = _outerZone;
                    _innerZone = 1;
                    _outerZone = 50;
                }
                else
                {
                    // Turning off restores the saved pair no matter what the zones were set to
                    // while deactivated, so a zone edited during deactivation is lost. Example: a
                    // saved (-6, 12) brings back -6 and 12.
                    _innerZone = _originalInnerZone;
                    _outerZone = _originalOuterZone;
                }

                // Three notifications follow, so the constructor callback runs three times per
                // toggle. InnerZone and OuterZone are announced even when their values did not
                // actually differ.
                OnPropertyChanged(nameof(Deaktivieren));
                OnPropertyChanged(nameof(InnerZone));
                OnPropertyChanged(nameof(OuterZone));
            }
        }
    }

    [Display(Name = "Kanal-Transparenz (%)", Order = 8, Description =
        "Transparenzgrad der Kanal-Füllbereiche in Prozent. Niedrige Werte erhöhen Sichtbarkeit, hohe Werte reduzieren visuelle Überlagerung. Web-Code: 119")]
    public int KanalTransparenz
    {
        get => _kanalTransparenz;
        set
        {
            // Values outside 0 to 100 are dropped silently and the old value stays: 150 or -1
            // change nothing and raise no event.
            if (_kanalTransparenz != value && value >= 0 && value <= 100)
            {
                _kanalTransparenz = value;
                OnPropertyChanged(nameof(KanalTransparenz));
            }
        }
    }

    [Display(Name = "Kanallinien ausblenden", Order = 9, Description =
        "Zeigt nur gefüllte Kanalbereiche ohne Randlinien. Reduziert visuelle Komplexität bei Multi-Kanal-Setups für klarere Chartdarstellung. Web-Code: 120")]
    public bool KanalLinienAusblenden
    {
        get => _kanalLinienAusblenden;
        set
        {
            if (_kanalLinienAusblenden != value)
            {
                _kanalLinienAusblenden = value;
                OnPropertyChanged(nameof(KanalLinienAusblenden));
            }
        }
    }
}
