/*
 * Groups the time lock settings over a shared ParameterDefinitions instance and nests the session
 * and news settings groups beneath them. Both nested groups are built once in the constructor from
 * the same p and onChange. Edits made through them therefore land in the same instance as the time
 * settings here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;

#nullable enable

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Zeitsperre-Gruppe – <see cref="ParameterDefinitions"/>.
    /// </summary>
    public class TimeGuardGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;
        private readonly SessionGuardGroup _sessionGuardGroup;
        private readonly NewsGuardGroup _newsGuardGroup;

        public TimeGuardGroup(ParameterDefinitions p, Action onChange)
        {
            _p = p;
            _onChange = onChange;
            // Each nested group is created once and returned by SessionSperren or NewsSperren on
            // every read, so the same instances are seen on every read.
            _sessionGuardGroup = new SessionGuardGroup(p, onChange);
            _newsGuardGroup = new NewsGuardGroup(p, onChange);
        }

        [Display(Name = "Zeitsperre aktivieren", Order = 10, Description = "Master-Schalter für alle zeitbasierten Signalsperren. Deaktiviert alle Zeitfenster-, Session- und News-basierte Blockierungen. Web-Code: 511")]
        public bool Aktivieren
        {
            get => _p.GuardTime;
            set => _p.GuardTime = value;
        }

        [Display(Name = "Referenz-Zeitzone", Order = 20, Description = "Zeitbasis für die Zeitsperre: Instrument/Börse, Lokale PC-Zeit oder UTC.")]
        public TimeReferenceZone ReferenzZeitzone
        {
            get => _p.GuardTimeZone;
            set => _p.GuardTimeZone = value;
        }

        /// <summary>
        /// Whole hours only; a value such as +2 is stored as given, with no range check.
        /// </summary>
        [Display(Name = "Replay-Offset (h)", Order = 30, Description = "Stundenversatz für Replay-Tests (z.B. +2 für MEZ).")]
        public int ReplayOffset
        {
            get => _p.GuardTimeReplayOffsetHours;
            set => _p.GuardTimeReplayOffsetHours = value;
        }

        /// <summary>
        /// Get-only: the collection itself is handed out, so adding or removing entries edits
        /// _p.GuardTimeWindows directly, but the collection instance cannot be replaced through
        /// this group.
        /// </summary>
        [Display(Name = "Zeitfenster", Order = 40)]
        public ObservableCollection<TimeWindowEntry> Zeitfenster
        {
            get => _p.GuardTimeWindows;
        }

        [Display(Name = "Session-Sperren", Order = 50, Description = "Automatische Handelsblockierung rund um wichtige Session-Starts und -Enden. Verhindert Trading in volatilen Übergangsphasen. Web-Code: 521")]
        public SessionGuardGroup SessionSperren => _sessionGuardGroup;

        [Display(Name = "News-Sperren", Order = 60, Description = "Intelligente News-basierte Handelssperre mit konfigurierbaren Länderfiltern. Blockiert Trading vor und nach wichtigen Wirtschaftsdaten. Web-Code: 531")]
        public NewsGuardGroup NewsSperren => _newsGuardGroup;
    }
}
