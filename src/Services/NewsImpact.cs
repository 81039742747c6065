/*
 * Impact levels numbered 1 to 3, so default(NewsImpact) is 0, which matches no member.
 */
namespace ATAS_Indikator.Services
{
    public enum NewsImpact { Low = 1, Medium = 2, High = 3 }
}
