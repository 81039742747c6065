/*
 * Decides for each bar whether its timestamp falls inside any configured time-of-day window. The
 * constructor parses the window strings once into start/end TimeSpan pairs and silently drops
 * entries that fail to parse. IsActive then converts the bar time into the chosen reference zone,
 * shifts it by the replay offset and compares only its time of day against each window. Nothing is
 * kept per bar, so Update has nothing to do.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ATAS.Indicators;
using ATAS_Indikator.UI;
using Utils.Common.Logging;

namespace ATAS_Indikator.Guards
{
    public sealed class TimeGuard : BaseGuard
    {
        private readonly IReadOnlyList<DateTime> _barTimes;
        /// <summary>
        /// Each pair may have start after end, meaning the window spans midnight.
        /// </summary>
        private readonly List<(TimeSpan start, TimeSpan end)> _windows = new();
        private readonly TimeReferenceZone _refZone;
        private readonly int _offsetHours;

        public TimeGuard(ParameterDefinitions p, IReadOnlyList<DateTime> barTimes)
        {
            if (p == null) throw new ArgumentNullException(nameof(p));
            _barTimes = barTimes ?? throw new ArgumentNullException(nameof(barTimes));
            _refZone = p.GuardTimeZone;
            _offsetHours = p.GuardTimeReplayOffsetHours;

            foreach (var entry in p.GuardTimeWindows)
            {
                if (TryParseFlexibleTime(entry.Start, out var start) &&
                    TryParseFlexibleTime(entry.Ende, out var end))
                {
                    _windows.Add((start, end));
                }
            }
        }

        public override string Name => "Time";

        public override bool IsActive(int barIndex)
        {
            // With no windows, including when every entry failed to parse, the guard never
            // activates.
            if (_windows.Count == 0) return false;
            if (barIndex < 0 || barIndex >= _barTimes.Count) return false;

            DateTime raw = _barTimes[barIndex];
            // The offset is applied after zone conversion and may be negative; TimeOfDay wraps
            // past midnight, so 23:00 plus 2 hours compares as 01:00.
            DateTime ts = ConvertToReferenceZone(raw).AddHours(_offsetHours);
            TimeSpan now = ts.TimeOfDay;

            foreach (var (s, e) in _windows)
            {
                // For 22:00–02:00 (start after end), 23:30 matches via now >= s, 01:00 via now <=
                // e, and 12:00 matches neither.
                bool active = s <= e
                    ? now >= s && now <= e
                    : now >= s || now <= e;

                if (active) return true;
            }

            return false;
        }

        public override void Update(int barIndex)
        {
            // Stateless
        }

        /// <summary>
        /// Utc converts Local or Unspecified values to UTC; Local converts only UTC values to local
        /// time.
        /// </summary>
        private DateTime ConvertToReferenceZone(DateTime t) => _refZone switch
        {
            TimeReferenceZone.Utc   => t.Kind == DateTimeKind.Utc ? t : t.ToUniversalTime(),
            TimeReferenceZone.Local => t.Kind == DateTimeKind.Utc ? t.ToLocalTime() : t,
            _ => t // Unspecified bleibt wie gesendet
        };

        private static bool TryParseFlexibleTime(string? input, out TimeSpan result)
        {
            result = default;
            if (string.IsNullOrWhiteSpace(input)) return false;

            var str = input.Trim();
            // A bare hour such as "9" becomes "9:00", and "9.30" becomes "9:30", before exact
            // parsing with the "g" format.
            if (!str.Contains(":") && !str.Contains(".")) str += ":00";
            str = str.Replace('.', ':');

            return TimeSpan.TryParseExact(
                str,
                "g",
                CultureInfo.InvariantCulture,
                out result);
        }
    }
}
