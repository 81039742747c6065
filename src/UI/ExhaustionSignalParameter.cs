/*
 * Holds the editable settings of an exhaustion signal and reports each real change. Every setter
 * compares the new value with the stored one. Only when they differ does it store the value and
 * call OnPropertyChanged, which raises PropertyChanged for bindings and then runs the optional
 * callback given to the constructor. Assigning the same value again triggers neither.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ATAS_Indikator.UI
{
    public class ExhaustionSignalParameter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The owner supplies this callback. It stays null when the parameterless constructor is
        /// used, and then changes only raise the event.
        /// </summary>
        private readonly Action _onChange;

        // Interner Lookback (immer 4 Kerzen)
        public const int INTERNAL_LOOKBACK = 4;

        private string _name = "Exhaustion";
        private decimal _volumePercent = 0;
        private bool _adaptiveAutomatic = false;
        private bool _confirmationEnabled = true;
        private double _postSignalBoostFactor = 1.2;
        private int _manualLookbackPeriod = 1;

        /// <summary>
        /// A call with no arguments binds to this constructor rather than to the optional-argument
        /// one, because C# prefers the overload that needs no default values. In that case
        /// _onChange is null.
        /// </summary>
        public ExhaustionSignalParameter() { }
        public ExhaustionSignalParameter(Action onChange = null)
        {
            _onChange = onChange;
        }

        /// <summary>
        /// Event subscribers are notified before the callback runs, and both see the new value
        /// already stored.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            _onChange?.Invoke();
        }

        [Display(Name = "Name", Order = 0, Description = "Benutzerdefinierte Bezeichnung für Exhaustion-Signale. Vereinfacht Signalmanagement in komplexen Trading-Systemen. Web-Code: 381")]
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

        [Display(Name = "Volumen-Differenz %", Order = 10, Description = "Mindestunterschied zwischen Kerzenhälften für Erschöpfungssignal. Prozentuale Angabe ermöglicht relative Bewertung verschiedener Marktphasen. Web-Code: 382")]
        public decimal VolumePercent
        {
            get => _volumePercent;
            set
            {
                // Decimal comparison is exact in value, so 5.0 and 5.00 count as equal and raise
                // nothing.
                if (_volumePercent != value)
                {
                    _volumePercent = value;
                    OnPropertyChanged(nameof(VolumePercent));
                }
            }
        }

        [Display(Name = "Automatik", Order = 30, Description = "Aktiviert adaptive Schwellenwertberechnung für Exhaustion. Berücksichtigt historische Volumen-Asymmetrie-Muster für verbesserte Erkennung. Web-Code: 383")]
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

        [Display(Name = "Lookback-Periode", Order = 25, Description = "Anzahl Kerzen für manuelle Exhaustion-Schwelle. Alternative zur automatischen Anpassung für feste Konfigurationen. Web-Code: 384")]
        public int ManualLookbackPeriod
        {
            get => _manualLookbackPeriod;
            set
            {
                // Values below 1 are raised to 1 before comparing. Setting 0 or -3 stores 1, and
                // if 1 is already stored nothing is raised.
                int v = Math.Max(1, value);
                if (_manualLookbackPeriod != v)
                {
                    _manualLookbackPeriod = v;
                    OnPropertyChanged(nameof(ManualLookbackPeriod));
                }
            }
        }

        /// <summary>
        /// Browsable(false) hides this from the property grid, but setting it from code still
        /// notifies.
        /// </summary>
        [Browsable(false)]
        [Display(Name = "Confirmation-Kerze", Order = 40)]
        public bool ConfirmationEnabled
        {
            get => _confirmationEnabled;
            set
            {
                if (_confirmationEnabled != value)
                {
                    _confirmationEnabled = value;
                    OnPropertyChanged(nameof(ConfirmationEnabled));
                }
            }
        }

        [Browsable(false)]
        [Display(Name = "Boost-Faktor nach Signal", Order = 50)]
        public double PostSignalBoostFactor
        {
            get => _postSignalBoostFactor;
            set
            {
                // Doubles are compared with a tolerance of 0.0001. Changing 1.2 to 1.20005 is
                // ignored and keeps 1.2, while 1.2 to 1.3 is stored and raised.
                if (Math.Abs(_postSignalBoostFactor - value) > 0.0001)
                {
                    _postSignalBoostFactor = value;
                    OnPropertyChanged(nameof(PostSignalBoostFactor));
                }
            }
        }
    }
}
