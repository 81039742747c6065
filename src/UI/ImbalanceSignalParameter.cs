/*
 * Holds four imbalance-signal settings (name, lookback period, factor and an automatic flag), with
 * Display attributes supplying each one's label, order and description. Numeric inputs are
 * clamped, and a notification goes out only when the stored value actually changes. Each change
 * raises PropertyChanged first and then the optional callback, so a host can bind to the object
 * and also react to edits.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ATAS_Indikator.UI
{
    public class ImbalanceSignalParameter : INotifyPropertyChanged
    {
        private readonly Action _onChange;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves the callback null; a plain "new ImbalanceSignalParameter()" picks this overload
        /// over the optional-parameter one.
        /// </summary>
        public ImbalanceSignalParameter() { }

        public ImbalanceSignalParameter(Action onChange = null)
        {
            _onChange = onChange;
        }

        /// <summary>
        /// Shared by every setter, so the callback runs once per real change, after bound
        /// listeners.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            _onChange?.Invoke();
        }

        private string _name = "Imbalance";
        private int _lookbackPeriod = 1;
        private double _adaptiveFactor = 1.0;
        private bool _adaptiveAutomatic = false;

        [Display(Name = "Name", Order = 0, Description = "Benutzerdefinierte Bezeichnung für Imbalance-Signale. Ermöglicht präzise Strategiekennzeichnung bei Multi-Indikator-Ansätzen. Web-Code: 371")]
        public string Name
        {
            get => _name;
            set
            {
                // No validation here: null or empty names are stored as given.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        [Display(Name = "Lookback-Periode", Order = 30, Description = "Historische Periode für Imbalance-Durchschnittsberechnung. Optimiert Erkennungsempfindlichkeit basierend auf vergangenen Marktungleichgewichten. Web-Code: 372")]
        public int LookbackPeriod
        {
            get => _lookbackPeriod;
            set
            {
                // Values below 1 become 1 (0 or -5 both give 1); setting 0 while already 1 raises
                // nothing.
                var clampedValue = Math.Max(1, value);
                if (_lookbackPeriod != clampedValue)
                {
                    _lookbackPeriod = clampedValue;
                    OnPropertyChanged(nameof(LookbackPeriod));
                }
            }
        }

        [Display(Name = "Faktor", Order = 40, Description = "Multiplikator für dynamische Imbalance-Schwelle. Höhere Faktoren erfordern extremere Ungleichgewichte für Signalgenerierung. Web-Code: 373")]
        public double AdaptiveFactor
        {
            get => _adaptiveFactor;
            set
            {
                // Limits the factor to 0.1–10, e.g. 25 gives 10 and 0 gives 0.1.
                var clampedValue = Math.Max(0.1, Math.Min(10.0, value));
                // Differences of 0.0001 or less count as no change: setting 1.00005 over 1.0 keeps
                // 1.0 silently.
                if (Math.Abs(_adaptiveFactor - clampedValue) > 0.0001)
                {
                    _adaptiveFactor = clampedValue;
                    OnPropertyChanged(nameof(AdaptiveFactor));
                }
            }
        }

        [Display(Name = "Automatik", Order = 50, Description = "Aktiviert adaptive Schwellenwertberechnung für Imbalance. Passt Erkennungsempfindlichkeit an aktuelle Marktcharakteristika an. Web-Code: 374")]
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
    }
}
