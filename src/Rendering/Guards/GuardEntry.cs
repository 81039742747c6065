/*
 * Immutable value type that pairs a guard's display text with a flag marking it blocked.
 */
namespace ATAS_Indikator.Rendering.Guards;

public readonly record struct GuardEntry(string Text, bool IsBlocked);
