/*
 * Trade direction; Long is 0, so default(TradeSide) is Long.
 */
namespace ATAS_Indikator.Core
{
    public enum TradeSide { Long = 0, Short = 1 }
}
