using ATAS_Indikator.Core.Interfaces;

namespace ATAS_Indikator.Guards
{
    /// <summary>Basisklasse für Guards – gemeinsamer Name.</summary>
    public abstract class BaseGuard : ISignalGuard
    {
        /// <summary>
        /// Used by GuardManager.IsGuardActive for a case-insensitive lookup, so it should stay
        /// unique among registered guards.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>Default-No‑Op (für Guards, die nichts je Bar vorberechnen).</summary>
        public virtual void Update(int barIndex) { }

        public abstract bool IsActive(int barIndex);
    }
}
