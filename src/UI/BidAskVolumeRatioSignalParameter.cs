/*
 * Holds the editable settings of a bid/ask volume ratio signal: a name, a ratio threshold, a
 * minimum volume and an automatic flag, with Display metadata for a settings UI. Every setter
 * stores a new value only when it differs from the current one, then calls OnPropertyChanged. That
 * raises PropertyChanged and runs the optional callback given at construction, so the host is told
 * of every real edit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace ATAS_Indikator.UI
{
    public class BidAskVolumeRatioSignalParameter : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned only in the constructor that takes a callback. It stays null when the
        /// parameterless constructor is used.
        /// </summary>
        private readonly Action _onChange;
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name = "BidAskVolumeRatio";
        private decimal _threshold = 1m;
        private decimal _minVolume = 0m;
        private bool _automatik = false;  // Startwert false

        /// <summary>
        /// C# picks this overload for a call with no arguments, so no callback is wired and edits
        /// only raise PropertyChanged.
        /// </summary>
        public BidAskVolumeRatioSignalParameter() { }

        public BidAskVolumeRatioSignalParameter(Action onChange = null)
        {
            _onChange = onChange;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The event goes out before the callback. Both calls are null-conditional, so having
            // no subscribers and no callback is fine.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            _onChange?.Invoke();
        }

   
        [Display(Name = "Name", Order = 10, Description = "Benutzerdefinierte Bezeichnung für Ratio-Signale. Vereinfacht Signalidentifikation in komplexen Trading-Strategien. Web-Code: 361")]
        public string Name
        {
            get => _name;
            set
            {
                // Same-value assignments are ignored. For example, setting Name to
                // "BidAskVolumeRatio" on a fresh instance fires nothing.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        [Display(Name = "Ratio-Schwelle", Order = 20, Description = "Mindest-Ratio für Signalgenerierung. Extreme Verhältnisse zeigen starken einseitigen Marktdruck an. Web-Code: 362")]
        [Range(0.5, 10.0)]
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

        [Display(Name = "Min. Volumen", Order = 30, Description = "Historische Periode für Ratio-Durchschnittsberechnung. Optimiert Erkennungsempfindlichkeit basierend auf typischen Marktverhältnissen. Web-Code: 363")]
        [Range(0, 10000)]
        public decimal MinVolume
        {
            get => _minVolume;
            set
            {
                if (_minVolume != value)
                {
                    _minVolume = value;
                    OnPropertyChanged(nameof(MinVolume));
                }
            }
        }
        /// <summary>
        /// Order 40 places this after MinVolume (30) in the displayed list.
        /// </summary>
        [Display(Name = "Automatik", Description = "Automatischer Modus mit fixen Werten", Order = 40)]
        public bool Automatik
        {
            get => _automatik;
            set
            {
                if (_automatik != value)
                {
                    _automatik = value;
                    OnPropertyChanged(nameof(Automatik));
                }
            }
        }
    }
}
