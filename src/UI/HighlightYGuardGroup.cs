/*
 * Exposes the Highlight-Y zone lock settings over a shared ParameterDefinitions instance. The zone
 * colour is converted between a text form and a System.Windows.Media.Color, while the other
 * properties pass values straight through to that instance.
 */
using System;
using System.ComponentModel.DataAnnotations;

#nullable enable

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Highlight-Y Zonen-Sperre.
    /// </summary>
    public class HighlightYGuardGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;

        public HighlightYGuardGroup(ParameterDefinitions p, Action onChange)
        {
            _p = p;
            _onChange = onChange;
        }

        [Display(Name = "Highlight-Y-Sperre aktivieren", Order = 10, Description = "Schaltet Drawing-Objects-basierte Preiszonen-Sperre ein. Überwacht horizontale Kanäle mit spezifischer Farbkodierung. Web-Code: 761")]
        public bool Aktivieren
        {
            get => _p.GuardHighlightY;
            set => _p.GuardHighlightY = value;
        }

        [Display(Name = "Randfarbe (Hex)", Order = 20, Description = "Farbdefinition für überwachte Highlight-Y Zonen. Nur Kanäle mit exakt dieser Farbe lösen Handelssperren aus. Web-Code: 762")]
        public string Randfarbe
        {
            // Formats the colour as # followed by alpha, red, green and blue, each as two
            // uppercase hex digits; opaque pure green gives #FF00FF00, so the output is nine
            // characters long and reads back through the setter unchanged.
            get => $"#{_p.HighlightYColor.A:X2}{_p.HighlightYColor.R:X2}{_p.HighlightYColor.G:X2}{_p.HighlightYColor.B:X2}";
            set
            {
                // Non-hex characters throw FormatException and a null value throws on StartsWith;
                // the catch turns both into the same opaque red default as a wrong length.
                try
                {
                    // Only the full #AARRGGBB form is accepted; a six-digit #RRGGBB string has
                    // length 7 and falls back to opaque red.
                    if (value.StartsWith("#") && value.Length == 9)
                    {
                        // Eight hex digits can exceed int.MaxValue and then parse as a negative
                        // int, but masking each shifted byte with 0xFF still recovers the
                        // channels: #FF336699 yields A=0xFF, R=0x33, G=0x66, B=0x99.
                        var hex = Convert.ToInt32(value.Substring(1), 16);
                        _p.HighlightYColor = System.Windows.Media.Color.FromArgb(
                            (byte)((hex >> 24) & 0xFF),
                            (byte)((hex >> 16) & 0xFF),
                            (byte)((hex >> 8) & 0xFF),
                            (byte)(hex & 0xFF));
                    }
                    else
                    {
                        _p.HighlightYColor = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
                    }
                }
                catch
                {
                    // Fehlerhafte Eingabe - verwende Standard-Rot
                    _p.HighlightYColor = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
                }
            }
        }

        [Display(Name = "Anlaufrichtung", Order = 30, Description = "Bestimmt Sperrauslösung nach Eintrittsrichtung (von oben, unten, beide). Ermöglicht richtungsabhängige Sperr-Strategien. Web-Code: 763")]
        public HighlightYDirection Richtung
        {
            get => _p.HighlightYDirection;
            set => _p.HighlightYDirection = value;
        }

        [Display(Name = "Invertieren", Order = 40, Description = "Handel außerhalb der Highlight-Y-Zonen blockieren statt innerhalb.")]
        public bool Invertieren
        {
            get => _p.HighlightYInvert;
            set => _p.HighlightYInvert = value;
        }
    }
}
