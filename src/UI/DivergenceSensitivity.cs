/*
 * Three levels numbered 0 to 2; the default is Low.
 */
namespace ATAS_Indikator.UI
{
    public enum DivergenceSensitivity { Low, Medium, High }
}
