/*
 * Exposes the divergence settings held in a shared ParameterDefinitions instance as
 * display-annotated properties for a settings UI. Each getter reads the current field straight
 * from that instance. Each setter writes the value there and then calls the change callback, so
 * the object keeps no state of its own.
 */
namespace ATAS_Indikator.UI
{
    using ATAS_Indikator;
    using System;
    using System.ComponentModel.DataAnnotations;

    public sealed class DivergenceGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;

        /// <summary>
        /// Neither argument is checked for null. With a null callback, a setter still stores the
        /// value and then throws NullReferenceException.
        /// </summary>
        public DivergenceGroup(ParameterDefinitions p, Action onChange)
        {
            _p = p;
            _onChange = onChange;
        }

        /// <summary>
        /// The web code is already part of Description, so
        /// DisplayAttributeHelper.EnhanceDisplayAttributes skips these properties.
        /// </summary>
        [Display(Name = "Aktiv", Order = 0, Description = "Schaltet Delta-Divergenz-Erkennung ein oder aus. Komplexer Algorithmus für erfahrene Trader mit vertieften Orderflow-Kenntnissen. Web-Code: 331")]
        public bool Aktiv
        {
            get => _p.DivergenceEnable;
            // The callback runs after the write on every set, even when the value is unchanged, so
            // it always sees the new value.
            set { _p.DivergenceEnable = value; _onChange(); }
        }

        [Display(Name = "Empfindlichkeit", Order = 1, Description = "Bestimmt Lookback-Periode für Divergenz-Berechnung. Hohe Empfindlichkeit erkennt kurze Divergenzen, niedrige fokussiert auf nachhaltige Muster. Web-Code: 332")]
        public DivergenceSensitivity Empfindlichkeit
        {
            get => _p.DivergenceSensitivity;
            set { _p.DivergenceSensitivity = value; _onChange(); }
        }

        [Display(Name = "Trades blockieren", Order = 2, Description = "Sperrt normale Signale bei erkannter Divergenz. Verhindert Signale entgegen der durch Divergenz angezeigten wahrscheinlichen Marktrichtung. Web-Code: 333")]
        public bool TradesBlockieren
        {
            get => _p.DivergenceBlockTrades;
            set { _p.DivergenceBlockTrades = value; _onChange(); }
        }

        [Display(Name = "Gegenrichtung signalisieren", Order = 3, Description = "Generiert Signal in Divergenz-Richtung statt ursprünglicher Signalrichtung. Ermöglicht direktes Reversal-Trading basierend auf Orderflow-Widersprüchen. Web-Code: 334")]
        public bool GegenrichtungSignal
        {
            get => _p.DivergenceOppositeSignal;
            set { _p.DivergenceOppositeSignal = value; _onChange(); }
        }

        [Display(Name = "Kanalunabhängig", Order = 4, Description = "Ignoriert Kanal-Richtungsfilter bei Divergenz-Signalen. Erlaubt Divergenz-basiertes Trading auch gegen primäre Kanalrichtung. Web-Code: 335")]
        public bool Kanalunabhängig
        {
            get => _p.DivergenceChannelIndependent;
            set { _p.DivergenceChannelIndependent = value; _onChange(); }
        }
    }

}
