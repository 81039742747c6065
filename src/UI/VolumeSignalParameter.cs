/*
 * Holds the volume signal's settings (name, lookback, factor, candle area) as a bindable object.
 * Each setter stores a value only when it differs from the current one, then raises
 * PropertyChanged and afterwards calls the optional callback given to the constructor. An object
 * made without a callback only notifies event subscribers.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ATAS_Indikator.UI
{
    public class VolumeSignalParameter : INotifyPropertyChanged
    {
        private readonly Action _onChange;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A call without arguments binds to this constructor rather than the optional-argument
        /// one, so _onChange stays null.
        /// </summary>
        public VolumeSignalParameter() { }

        public VolumeSignalParameter(Action onChange = null)
        {
            _onChange = onChange;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            _onChange?.Invoke();
        }

        private string _name = "Volume";
        private int _lookbackPeriod = 20;
        private double _volumeFactor = 2.0;
        private VolumenSignalPosition _signalPosition = VolumenSignalPosition.GanzeKerze;

        [Display(Name = "Name", Order = 0, Description = "Benutzerdefinierte Bezeichnung für Volumen-Signale. Web-Code: 311")]
        public string Name { get => _name; set { if (_name != value) { _name = value; OnPropertyChanged(nameof(Name)); } } }

        [Display(Name = "Lookback-Periode", Order = 10, Description = "Anzahl historischer Kerzen für Volumen-Durchschnittsberechnung. Web-Code: 312")]
        public int LookbackPeriod
        {
            get => _lookbackPeriod;
            // Values below 1 become 1 before the comparison, so setting 0 or -5 while the period
            // is already 1 raises no change.
            set { var clampedValue = Math.Max(1, value); if (_lookbackPeriod != clampedValue) { _lookbackPeriod = clampedValue; OnPropertyChanged(nameof(LookbackPeriod)); } }
        }

        [Display(Name = "Volumen-Faktor", Order = 20, Description = "Multiplikator für Durchschnittsvolumen zur Signalschwelle. Web-Code: 313")]
        public double VolumeFactor
        {
            get => _volumeFactor;
            // Differences of at most 0.0001 count as no change: setting 2.00005 over 2.0 keeps 2.0
            // and notifies nobody.
            set { if (Math.Abs(_volumeFactor - value) > 0.0001) { _volumeFactor = value; OnPropertyChanged(nameof(VolumeFactor)); } }
        }

        [Display(Name = "Signalposition", Order = 30, Description = "Bestimmt Kerzenbereich für Volumen-Analyse. Web-Code: 314")]
        public VolumenSignalPosition SignalPosition
        {
            get => _signalPosition;
            set { if (_signalPosition != value) { _signalPosition = value; OnPropertyChanged(nameof(SignalPosition)); } }
        }
    }
}
