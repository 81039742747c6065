/*
 * Holds parameters for cumulative and per-bar delta signals using one notify-on-change pattern.
 * Each setter compares the input, clamps it where needed, stores it, then raises PropertyChanged
 * and calls the optional constructor callback. DeltaSignalParameter also builds a DivergenceGroup
 * from a ParameterDefinitions object and the same callback, and exposes it read-only as
 * AbnehmendesDelta. That group exists only when definitions are passed to the constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ATAS_Indikator.UI;

public class CumulativeDeltaSignalParameter : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Null when the parameterless constructor is used, because a plain `new
    /// CumulativeDeltaSignalParameter()` binds to that overload.
    /// </summary>
    private readonly Action _onChange;
    private string _name = "CumulativeDelta";
    private decimal _threshold = default(decimal);
    private int _lookbackPeriod = 1;
    private bool _resetOnDirectionChange;

    public CumulativeDeltaSignalParameter()
    {
    }

    public CumulativeDeltaSignalParameter(Action onChange = null) => _onChange = onChange;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        _onChange?.Invoke();
    }

    [Display(Name = "Name", Order = 0, Description =
        "Benutzerdefinierte Bezeichnung für kumulative Delta-Signale. Vereinfacht Identifikation in Multi-Signal-Strategien. Web-Code: 341")]
    public string Name
    {
        get => _name;
        set
        {
            // Uses ordinal string comparison. Null is accepted and stored like any other value.
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    [Display(Name = "Schwelle", Order = 10, Description =
        "Kumulierter Delta-Wert für Signalauslösung. Höhere Schwellen erfordern nachhaltigeren Orderflow-Druck für Signalgenerierung. Web-Code: 342")]
    public decimal Threshold
    {
        get => _threshold;
        set
        {
            // No bound is applied, so the default 0 and negative thresholds are stored as given.
            if (_threshold != value)
            {
                _threshold = value;
                OnPropertyChanged(nameof(Threshold));
            }
        }
    }

    [Display(Name = "Lookback-Periode", Order = 20, Description =
        "Maximale Anzahl Kerzen für Delta-Akkumulation. Begrenzt unrealistische Ansammlung über zu lange Zeiträume. Web-Code: 343")]
    public int LookbackPeriod
    {
        get => _lookbackPeriod;
        set
        {
            // Lookback has a floor of 1: 0 or a negative input stores 1, and no event fires if the
            // value is already 1.
            var corrected = Math.Max(1, value);
            if (_lookbackPeriod != corrected)
            {
                _lookbackPeriod = corrected;
                OnPropertyChanged(nameof(LookbackPeriod));
            }
        }
    }

    [Display(Name = "Reset bei Richtungswechsel", Order = 30, Description =
        "Setzt kumulative Summe bei Delta-Richtungsänderung zurück. Verhindert falsche Akkumulation über verschiedene Marktphasen hinweg. Web-Code: 344")]
    public bool ResetOnDirectionChange
    {
        get => _resetOnDirectionChange;
        set
        {
            if (_resetOnDirectionChange != value)
            {
                _resetOnDirectionChange = value;
                OnPropertyChanged(nameof(ResetOnDirectionChange));
            }
        }
    }
}

public class DeltaSignalParameter : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    private readonly Action _onChange;
    private readonly ParameterDefinitions _defs;
    private readonly DivergenceGroup _divergenceGroup;
    private string _name = "Delta";
    private decimal _threshold = default(decimal);
    private int _lookbackPeriod = 1;
    private decimal _thresholdMultiplier = default(decimal);
    private bool _adaptiveAutomatic = false;


    public DeltaSignalParameter()
    {
    }

    /// <summary>
    /// The callback is stored before the definitions are checked, so change notifications still
    /// work when no definitions are given.
    /// </summary>
    public DeltaSignalParameter(Action onChange = null, ParameterDefinitions defs = null)
    {
        _onChange = onChange;
        // Without definitions the constructor stops here, leaving _defs and _divergenceGroup null,
        // so AbnehmendesDelta returns null. The parameterless constructor leaves them null as
        // well.
        if (defs == null) return;
        _defs = defs;
        // The group is handed the same callback as this instance. This class does not subscribe to
        // the group's events, so they do not pass through its own PropertyChanged.
        _divergenceGroup = new DivergenceGroup(_defs, onChange);
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        _onChange?.Invoke();
    }

    [Display(Name = "Name", Order = 0, Description =
        "Benutzerdefinierte Bezeichnung für Delta-Signale. Ermöglicht klare Identifikation verschiedener Delta-Strategiekonfigurationen. Web-Code: 321")]
    public string Name
    {
        get => _name;
        set
        {
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    [Display(Name = "Schwelle", Order = 10, Description =
        "Mindest-Delta-Wert für Signalgenerierung. Adaptive Berechnung passt Schwelle an aktuelle Marktvolatilität und historische Delta-Verteilung an. Web-Code: 322")]
    public decimal Threshold
    {
        get => _threshold;
        set
        {
            if (_threshold != value)
            {
                _threshold = value;
                OnPropertyChanged(nameof(Threshold));
            }
        }
    }

    [Display(Name = "Lookback Periode", Order = 11, Description =
        "Anzahl Kerzen für adaptive Schwellenwertberechnung. Längere Perioden glätten Anpassungen, kürzere reagieren schneller auf Marktänderungen. Web-Code: 323")]
    public int LookbackPeriod
    {
        get => _lookbackPeriod;
        set
        {
            // Floored at 1, as in the cumulative variant; for example, 0 stores 1.
            var corrected = Math.Max(1, value);
            if (_lookbackPeriod != corrected)
            {
                _lookbackPeriod = corrected;
                OnPropertyChanged(nameof(LookbackPeriod));
            }
        }
    }

    [Display(Name = "Threshold-Multiplikator", Order = 12, Description =
        "Faktor für adaptive Delta-Schwelle. Höhere Werte erfordern extremere Delta-Werte für Signalgenerierung und reduzieren Fehlsignale. Web-Code: 324")]
    public decimal ThresholdMultiplier
    {
        get => _thresholdMultiplier;
        set
        {
            if (_thresholdMultiplier != value)
            {
                _thresholdMultiplier = value;
                OnPropertyChanged(nameof(ThresholdMultiplier));
            }
        }
    }

    [Display(Name = "Automatik", Order = 13, Description =
        "Aktiviert adaptive Schwellenwertberechnung basierend auf historischen Delta-Mustern. Verbessert Signalqualität in verschiedenen Marktphasen. Web-Code: 325")]
    public bool AdaptiveAutomatic
    {
        get => _adaptiveAutomatic;
        set
        {
            if (_adaptiveAutomatic != value)
            {
                _adaptiveAutomatic = value;
                OnPropertyChanged(nameof(AdaptiveAutomatic));
            }
        }
    }

    /// <summary>
    /// Getter-only, so the group is fixed at construction and cannot be replaced. Edits are made on
    /// the returned object itself.
    /// </summary>
    [Display(Name = "Abnehmendes Delta", Order = 20)]
    public DivergenceGroup AbnehmendesDelta { get => _divergenceGroup; }
}
