/*
 * Immutable value type that pairs a legend label's text with its System.Drawing color.
 */
using System.Drawing;

namespace ATAS_Indikator.Rendering.Legend;

public readonly record struct LegendEntry(string Text, Color Color);
