using System;
using System.Collections.Generic;
using ATAS_Indikator.Core.Interfaces;

namespace ATAS_Indikator.Guards
{
    public sealed class GuardManager
    {
        private readonly List<ISignalGuard> _guards = new();
        /// <summary>
        /// Guards that also take tick updates are kept in a second list so UpdateTick need not
        /// type-test on every tick.
        /// </summary>
        private readonly List<IIntrabarGuard> _intrabarGuards = new();

        public void Add(ISignalGuard guard)
        {
            if (guard == null) throw new ArgumentNullException(nameof(guard));
            _guards.Add(guard);
            if (guard is IIntrabarGuard ibg)
                _intrabarGuards.Add(ibg);
        }

        /// <summary>
        /// Every guard is updated and queried with no early exit, so guards that keep per-bar state
        /// see every bar.
        /// </summary>
        public bool IsBlocked(int barIndex)
        {
            var anyActive = false;
            foreach (var g in _guards)
            {
                g.Update(barIndex);
                if (g.IsActive(barIndex)) anyActive = true;
            }
            return anyActive;
        }

        /// <summary>Gibt true zurück wenn mindestens ein Guard konfiguriert/instanziiert ist.</summary>
        public bool HasGuards => _guards.Count > 0;
        
        public void UpdateTick(int barIndex, decimal lastPrice)
        {
            foreach (var g in _intrabarGuards)
                g.UpdateTick(barIndex, lastPrice);
        }
        
        /// <summary>
        /// Prüft, ob ein bestimmter Guard aktiv ist.
        /// </summary>
        /// <param name="name">Name des Guards (z.B. "ATR").</param>
        /// <param name="barIndex">Der aktuelle Balken-Index.</param>
        /// <returns>True, wenn der Guard aktiv ist, sonst false.</returns>
        public bool IsGuardActive(string name, int barIndex)
        {
            // Only the first guard with a matching name is used.
            foreach (var g in _guards)
            {
                if (string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    g.Update(barIndex);
                    return g.IsActive(barIndex);
                }
            }
            return false;
        }

    }
}
