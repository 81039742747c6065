using System; // Für Math.Clamp, INotifyPropertyChanged benötigt es nicht explizit
using System.ComponentModel;
using System.ComponentModel.DataAnnotations; // Für Display, Browsable
using System.Runtime.CompilerServices; // Für [CallerMemberName] (optional bei direkter Angabe)

namespace ATAS_Indikator.UI
{
    // Implementiert INotifyPropertyChanged für Datenbindung in WPF, falls nötig
    public class AbsorptionSignalParameter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        // --- Eigenschaften mit privaten Backing-Feldern und OnPropertyChanged ---

        // Konstanten für interne Berechnungen und fixe Parameter
        public const int INTERNAL_LOOKBACK = 10;
        public const decimal INTERNAL_MULT = 2.8m; // Explizit decimal-Literal verwenden
        /// <summary>
        /// Set once in the constructor and invoked after every notifying change of any property.
        /// </summary>
        private readonly Action? _onChange;

        // Konstruktor mit optionalem Callback (Serializer-freundlich)
        public AbsorptionSignalParameter() { }
        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, so _onChange is set
        /// only when a callback is passed explicitly.
        /// </summary>
        public AbsorptionSignalParameter(Action? onChange = null) { _onChange = onChange; }

        private string _name = "Absorption";
        [Display(Name = "Name", Order = 0,
            Description = "Benutzerdefinierte Bezeichnung für Absorption-Signale. Ermöglicht klare Strategiekennzeichnung bei komplexen Multi-Signal-Setups. Web-Code: 351")]
        public string Name
        {
            get => _name;
            // Null is stored like any other value; only a real change notifies.
            set { if(_name != value) { _name = value; OnPropertyChanged(); } }
        }

        private decimal _uberlegenheitPercent = 0m;
        [Display(Name = "Überlegenheit (%)", Order = 10,
            Description = "Mindestüberlegenheit einer Marktseite für Absorption-Signal. Höhere Prozentsätze erkennen nur extreme Ungleichgewichte. Web-Code: 352")]
        // Wertebereich explizit auf 0-100 beschränkt für maximale Flexibilität
        public decimal UberlegenheitPercent
        {
            get => _uberlegenheitPercent;
            set
            {
                // Clamping happens before the comparison, so setting 150 while the value is
                // already 100 stores nothing and notifies no one.
                decimal clampedValue = Math.Clamp(value, 0m, 100m);
                if (_uberlegenheitPercent != clampedValue)
                {
                     _uberlegenheitPercent = clampedValue;
                     OnPropertyChanged();
                }
            }
        }

        private PositionZone _kerzenZone = PositionZone.Haelfte;
        [Display(Name = "Kerzenzone", Order = 20)]
        [Browsable(false)] // JSON-Editor soll dies NICHT anzeigen
        public PositionZone KerzenZone
        {
            get => _kerzenZone;
            set { if (_kerzenZone != value) { _kerzenZone = value; OnPropertyChanged(); } }
        }

        private int _manualLookbackPeriod = 1;
        [Display(Name = "Lookback-Periode", Order = 25,
            Description = "Anzahl Kerzen für adaptive Absorption-Schwelle. Längere Perioden stabilisieren Schwellenwerte bei volatilen Marktbedingungen. Web-Code: 354")]
        public int ManualLookbackPeriod
        {
            get => _manualLookbackPeriod;
            // Values below 1 are raised to 1, so 0 or -5 both store 1; there is no upper limit.
            set { int clampedValue = Math.Max(1, value); if (_manualLookbackPeriod != clampedValue) { _manualLookbackPeriod = clampedValue; OnPropertyChanged(); } }
        }

        private bool _adaptiveAutomatic = false;
        [Display(Name = "Automatik", Order = 30,
            Description = "Aktiviert adaptive Schwellenwertberechnung für Absorption. Berücksichtigt historische Absorptionsmuster für verbesserte Genauigkeit. Web-Code: 353")]
        public bool AdaptiveAutomatic // <<< Standard ist FALSCH (false)
        {
            get => _adaptiveAutomatic;
            set { if (_adaptiveAutomatic != value) { _adaptiveAutomatic = value; OnPropertyChanged(); } }
        }

        private double _adaptiveFactor = 1.5;
        [Display(Name = "Adaptiver Faktor", Order = 40)]
        [Browsable(false)] // JSON-Editor soll dies NICHT anzeigen
        public double AdaptiveFactor // <<< Standard ist 1.5
        {
            get => _adaptiveFactor;
            // Differences up to 0.0001 are ignored, so setting 1.50005 over 1.5 keeps 1.5 without
            // notifying. NaN never passes this test, so it is never stored.
            set { if (System.Math.Abs(_adaptiveFactor - value) > 0.0001) { _adaptiveFactor = value; OnPropertyChanged(); } }
        }

        private bool _confirmationEnabled = true;
        [Display(Name = "Confirmation-Kerze", Order = 50)]
        [Browsable(false)] // JSON-Editor soll dies NICHT anzeigen
        public bool ConfirmationEnabled // <<< Standard ist TRUE
        {
            get => _confirmationEnabled;
            set { if (_confirmationEnabled != value) { _confirmationEnabled = value; OnPropertyChanged(); } }
        }

        private double _postSignalBoostFactor = 1.2;
        [Display(Name = "Boost-Faktor nach Signal", Order = 60)]
        [Browsable(false)] // JSON-Editor soll dies NICHT anzeigen
        public double PostSignalBoostFactor // <<< Standard ist 1.2
        {
            get => _postSignalBoostFactor;
            // Same 0.0001 tolerance as AdaptiveFactor.
            set { if (Math.Abs(_postSignalBoostFactor - value) > 0.0001) { _postSignalBoostFactor = value; OnPropertyChanged(); } }
        }

        // --- Private Hilfsfunktion für Benachrichtigung ---
        // Verwendet [CallerMemberName] Attribut
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Event listeners run first, then the callback; both fire only from setters whose
            // value actually changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Globales Sync-Callback, falls von außen gesetzt (ohne explizite API-Aufrufe)
            _onChange?.Invoke();
        }
    }
}
