/*
 * Blocks a bar when its close lies within a tick offset of the previous bar's POC, VAH, VAL or
 * VWAP, or anywhere inside that bar's value area widened by the offset. Update must run for a bar
 * before IsActive is asked about it; it re-evaluates the bar and records blocked indices in a set
 * that IsActive only reads. The checks run in a fixed order and stop at the first hit, so the
 * logged reason names the first level matched. A level of zero is treated as absent.
 */
using System;
using System.Collections.Generic;
using ATAS.Indicators;
using ATAS_Indikator.UI;
using Utils.Common.Logging;

namespace ATAS_Indikator.Guards
{
    public sealed class VolumeGuard : BaseGuard
    {
        private readonly Indicator _indicator;
        private readonly ParameterDefinitions _p;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<decimal> _pocs, _vahs, _vals, _vwaps;
        private readonly decimal _tickSize;
        private readonly HashSet<int> _blockedBars = new();

        public VolumeGuard(
            Indicator indicator,
            ParameterDefinitions parameters,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<decimal> pocs,
            IReadOnlyList<decimal> vahs,
            IReadOnlyList<decimal> vals,
            IReadOnlyList<decimal> vwaps,
            decimal tickSize)
        {
            _indicator = indicator ?? throw new ArgumentNullException(nameof(indicator));
            _p         = parameters ?? throw new ArgumentNullException(nameof(parameters));
            _closes    = closes     ?? throw new ArgumentNullException(nameof(closes));
            _pocs      = pocs       ?? throw new ArgumentNullException(nameof(pocs));
            _vahs      = vahs       ?? throw new ArgumentNullException(nameof(vahs));
            _vals      = vals       ?? throw new ArgumentNullException(nameof(vals));
            _vwaps     = vwaps      ?? throw new ArgumentNullException(nameof(vwaps));
            // A non-positive tick size is replaced by 1, so the offset becomes the tick count in
            // price units.
            _tickSize  = tickSize <= 0 ? 1 : tickSize;
        }

        public override string Name => "Volume";

        public override void Update(int barIndex)
        {
            // Clearing first lets a repeated update drop a stale block, including when the guard
            // is switched off or the index is out of range.
            _blockedBars.Remove(barIndex);

            // Levels are read from barIndex - 1, so bar 0 is never blocked.
            if (!_p.GuardVolume || barIndex < 1 || barIndex >= _closes.Count)
                return;

            decimal price  = _closes[barIndex];
            // With 4 ticks and tick size 0.25 the offset is 1.00; a close of 100.50 against a POC
            // of 101.25 differs by 0.75 and is blocked.
            decimal offset = _p.VolumeGlobalOffsetTicks * _tickSize;

            bool blocked = false;
            string reason = string.Empty;

            // Each level list is bounds-checked on its own, since the lists may differ in length.
            if (_p.VolumePocSperreAktiviert && barIndex - 1 < _pocs.Count)
            {
                decimal poc = _pocs[barIndex - 1];
                if (poc != 0 && Math.Abs(price - poc) <= offset)
                {
                    blocked = true;
                    reason = $"VPOC {poc:F2}";
                }
            }

            if (!blocked && _p.VolumeVaHighSperreAktiviert && barIndex - 1 < _vahs.Count)
            {
                decimal vah = _vahs[barIndex - 1];
                if (vah != 0 && Math.Abs(price - vah) <= offset)
                {
                    blocked = true;
                    reason = $"VAH {vah:F2}";
                }
            }

            if (!blocked && _p.VolumeVaLowSperreAktiviert && barIndex - 1 < _vals.Count)
            {
                decimal val = _vals[barIndex - 1];
                if (val != 0 && Math.Abs(price - val) <= offset)
                {
                    blocked = true;
                    reason = $"VAL {val:F2}";
                }
            }

            if (!blocked && _p.VolumeVwapSperreAktiviert && barIndex - 1 < _vwaps.Count)
            {
                decimal vwap = _vwaps[barIndex - 1];
                if (vwap != 0 && Math.Abs(price - vwap) <= offset)
                {
                    blocked = true;
                    reason = $"VWAP {vwap:F2}";
                }
            }

            if (!blocked &&
                _p.VolumeValueAreaKomplettSperren &&
                barIndex - 1 < _vahs.Count &&
                barIndex - 1 < _vals.Count)
            {
                decimal high = _vahs[barIndex - 1];
                decimal low  = _vals[barIndex - 1];
                if (high != 0 && low != 0)
                {
                    // Max/Min keep the range valid even if VAH and VAL arrive swapped.
                    decimal top    = Math.Max(low, high),
                            bottom = Math.Min(low, high);

                    decimal zoneFrom = bottom - offset;
                    decimal zoneTo   = top    + offset;
                    if (price >= zoneFrom && price <= zoneTo)
                    {
                        blocked = true;
                        // Adding the offset back prints the unwidened bounds: VAL 99 and VAH 101
                        // with offset 1 give a zone of 98–102 but the reason "ValueArea
                        // 99.00-101.00".
                        reason = $"ValueArea {zoneFrom + offset:F2}-{zoneTo - offset:F2}";
                    }
                }
            }

            if (blocked)
            {
                _blockedBars.Add(barIndex);
                if (_p.DebugLogging)
                {
                    LoggerHelper.LogInfo(_indicator,
                        $"[VOLUME-GUARD] 🚫 Blockiert (Bar {barIndex}) – {reason} | Preis {price:F2} ±{_p.VolumeGlobalOffsetTicks}t");
                }
            }
            else if (_p.DebugLogging)
            {
                LoggerHelper.LogInfo(_indicator,
                    $"[VOLUME-GUARD] ✅ Frei (Bar {barIndex}) – Preis {price:F2}");
            }
        }

        /// <summary>
        /// Reflects only the last Update for that index; a bar never updated reads as not blocked.
        /// </summary>
        public override bool IsActive(int barIndex) => _blockedBars.Contains(barIndex);
    }
}
