/*
 * A named guard that is updated per bar and asked whether it is active at a bar.
 */
namespace ATAS_Indikator.Guards
{
    public interface ISignalGuard
    {
        string Name { get; }
        bool IsActive(int barIndex);
        void Update(int barIndex);
    }
}
