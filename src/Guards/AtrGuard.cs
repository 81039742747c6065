using System;
using System.Collections.Generic;
using System.Linq;
using ATAS_Indikator.UI;


namespace ATAS_Indikator.Guards
{
    /// <summary>
    /// Globaler ATR-Guard auf Signalebene.
    /// Löst eine Zeitsperre aus, wenn der aktuelle ATR im Vergleich zum Vor-Bar-ATR
    /// innerhalb des Stufe-1-Fensters über der (Empfindlichkeits-) Schwelle liegt.
    /// Während der Sperre sind Signale unterdrückt.
    /// Einheitliche Signatur: (ParameterDefinitions p, IReadOnlyList highs, IReadOnlyList lows, IReadOnlyList closes, IReadOnlyList times)
    /// </summary>
    public sealed class AtrGuard : BaseGuard
    {
        private readonly ParameterDefinitions _p;
        /// <summary>
        /// The series lists are held by reference and read by index, so bars appended by the owner
        /// after construction are picked up on the next Update.
        /// </summary>
        private readonly IReadOnlyList<decimal> _highs;
        private readonly IReadOnlyList<decimal> _lows;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<DateTime> _times;

        /// <summary>
        /// Null until the first trigger; each new trigger overwrites it, so the lock runs from the
        /// latest jump rather than adding up.
        /// </summary>
        private DateTime? _blockUntil;

        /// <summary>
        /// Index i holds the ATR of bar i. Bars before the one updated are kept; that bar itself is
        /// computed anew on each Update, so a forming bar's changing high and low are reflected.
        /// </summary>
        private readonly List<decimal> _atrCache = new List<decimal>();

        public AtrGuard(
            ParameterDefinitions p,
            IReadOnlyList<decimal> highs,
            IReadOnlyList<decimal> lows,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<DateTime> times)
        {
            _p = p ?? throw new ArgumentNullException(nameof(p));
            _highs = highs ?? throw new ArgumentNullException(nameof(highs));
            _lows = lows ?? throw new ArgumentNullException(nameof(lows));
            _closes = closes ?? throw new ArgumentNullException(nameof(closes));
            _times = times ?? throw new ArgumentNullException(nameof(times));
        }

        public override string Name => "ATR";

        // Whitepaper-Parameter
        private int Period => Math.Max(2, _p.AtrPeriod <= 0 ? 14 : _p.AtrPeriod);
        /// <summary>
        /// Relative ATR rise between consecutive bars that starts a lock, e.g. 0.10 means current
        /// ATR at least 10 % above the previous bar's ATR.
        /// </summary>
        private decimal TriggerPercent
        {
            get
            {
                return _p.AtrEmpfindlichkeit switch
                {
                    AtrEmpfindlichkeit.Hoch => 0.05m,
                    AtrEmpfindlichkeit.Mittel => 0.10m,
                    _ => 0.15m
                };
            }
        }
        /// <summary>
        /// Non-positive settings fall back to 60 seconds.
        /// </summary>
        private int DurationSeconds => _p.AtrZeitsperreStufe1Sekunden <= 0 ? 60 : _p.AtrZeitsperreStufe1Sekunden;

        public override void Update(int barIndex)
        {
            if (!_p.GuardAtr || barIndex < 1) return;
            // Bar 0 has no previous ATR to compare with, and a bar missing from any series cannot
            // be evaluated.
            if (barIndex >= _highs.Count || barIndex >= _lows.Count || barIndex >= _closes.Count) return;

            // ATR für aktuelle Bar berechnen (sequenziell, kausal)
            EnsureAtrCalculatedUpTo(barIndex);
            // Only reachable if the cache could not be filled up to this bar, e.g. while the
            // series have different lengths.
            if (barIndex >= _atrCache.Count) return;

            var currentAtr = _atrCache[barIndex];
            var prevAtr = barIndex > 0 ? _atrCache[barIndex - 1] : currentAtr;
            // A zero previous ATR would divide by zero; flat markets therefore never trigger.
            if (prevAtr <= 0) return;

            // Example: prevAtr 2.0, currentAtr 2.3 gives rel 0.15, which triggers at every
            // sensitivity.
            var rel = (currentAtr - prevAtr) / prevAtr;
            if (rel >= TriggerPercent)
            {
                // Uses the bar time, not the wall clock, so the lock is measured in chart time and
                // replays identically on history.
                var now = barIndex >= 0 && barIndex < _times.Count ? _times[barIndex] : DateTime.UtcNow;
                _blockUntil = now.AddSeconds(DurationSeconds);
            }
        }

        public override bool IsActive(int barIndex)
        {
            // nur wenn aktiv & wir eine Sperrzeit haben & wir vor oder innerhalb der Sperrzeit sind
            if (!_p.GuardAtr || _blockUntil == null)
                return false;

            if (barIndex < 0 || barIndex >= _times.Count)
                return false;

            // Inclusive bound: a bar stamped exactly at the lock end is still blocked.
            return _times[barIndex] <= _blockUntil.Value;
        }

        // ---------- interne ATR-Berechnung ohne Zukunftsdaten ----------
        private void EnsureAtrCalculatedUpTo(int targetBar)
        {
            int maxAvail = Math.Min(_highs.Count, Math.Min(_lows.Count, _closes.Count)) - 1;
            // Stops at the shortest series so no index runs past the available data.
            int toCalc = Math.Min(targetBar, maxAvail);
            if (toCalc < 0) return;

            if (_atrCache.Count > toCalc) _atrCache.RemoveRange(toCalc, _atrCache.Count - toCalc);
            int start = _atrCache.Count;
            for (int b = start; b <= toCalc; b++)
            {
                var tr = CalculateTrueRange(b);
                // Bar 0 has no previous close, so its ATR is just its high-low range.
                if (b == 0) _atrCache.Add(tr);
                else if (b < Period)
                {
                    decimal sum = 0;
                    for (int k = 0; k <= b; k++) sum += CalculateTrueRange(k);
                    _atrCache.Add(sum / (b + 1));
                }
                else
                {
                    var prev = _atrCache[b - 1];
                    // Wilder smoothing: with Period 14, prev 2.0 and tr 3.4, the new ATR is
                    // (2.0*13 + 3.4)/14 = 2.1.
                    var newAtr = (prev * (Period - 1) + tr) / Period;
                    _atrCache.Add(newAtr);
                }
            }
        }

        private decimal CalculateTrueRange(int bar)
        {
            if (bar >= _highs.Count || bar >= _lows.Count || bar >= _closes.Count) return 0;
            var high = _highs[bar];
            var low = _lows[bar];
            // With no previous close the high stands in, so the gap terms add nothing beyond the
            // high-low range.
            var prevClose = bar > 0 && bar - 1 < _closes.Count ? _closes[bar - 1] : high;

            var c1 = high - low;
            var c2 = Math.Abs(high - prevClose);
            var c3 = Math.Abs(low - prevClose);
            return Math.Max(c1, Math.Max(c2, c3));
        }

    }
}
