/*
 * Fits a least-squares slope to closes and to deltas over a window set by the sensitivity setting.
 * It smooths the difference of the two slopes with an EMA and emits a signal when the smoothed
 * value crosses the fixed ±0.02 band. Update computes the new EMA value once per bar and keeps the
 * previous one. TryGenerate only reads those two values, so Update must run for a bar before
 * TryGenerate can see it. A cooldown, an optional channel check and a three-bar high or low test
 * then gate the signal, and a setting can flip the resulting direction.
 */
using System;
using System.Collections.Generic;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals.Sources
{
    /// <summary>
    /// Signal source that smooths the gap between price slope and delta slope and fires when it crosses
    /// a fixed band.
    /// </summary>
    public sealed class DeltaDivergenceSignal : ISignalSource
    {
        /// <summary>
        /// The name comes from the delta parameter in the UI settings, not from a constructor
        /// argument.
        /// </summary>
        public string Name => _ui.DeltaParameter.Name;

        private readonly ParameterDefinitions _ui;

        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<decimal> _deltas;
        private readonly IReadOnlyList<decimal> _highs;
        private readonly IReadOnlyList<decimal> _lows;
        private readonly ChannelManager _channels;

        /// <summary>
        /// Weight of the newest divergence in the EMA; the previous EMA keeps the remaining 0.8.
        /// </summary>
        private const decimal Alpha = 0.2m;

        private const decimal Threshold = 0.02m;

        /// <summary>
        /// The EMA value before the latest update; together with _emaCurr it forms the pair the
        /// crossover test compares.
        /// </summary>
        private decimal _emaPrev = 0m;
        private decimal _emaCurr = 0m;
        private bool _emaInit = false;
        private int _lastUpdatedBar = -1;

        // Cooldown: prevent spam by requiring min bars between divergence signals
        private const int CoolDownBars = 8;
        /// <summary>
        /// Far below any bar index, so the cooldown never blocks the first signal.
        /// </summary>
        private int _lastSignalBar = -1000;

        public DeltaDivergenceSignal(
            ParameterDefinitions ui,
            ChannelManager channels,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<decimal> highs,
            IReadOnlyList<decimal> lows,
            IReadOnlyList<decimal> deltas)
        {
            _ui = ui;
            _channels = channels;
            _closes = closes;
            _highs = highs;
            _lows = lows;
            _deltas = deltas;
        }

        public void Update(int barIndex)
        {
            if (!_ui.DivergenceEnable) return;
            // Repeated calls for the same bar do nothing, so the EMA advances once per bar; any
            // different bar index advances it, even an earlier one.
            if (barIndex == _lastUpdatedBar) return;
            _lastUpdatedBar = barIndex;

            // Sensitivity determines slope window length
            int len = _ui.DivergenceSensitivity switch
            {
                DivergenceSensitivity.Low => 30,
                DivergenceSensitivity.High => 12,
                _ => 20
            };

            // Bars without a full window are skipped and the EMA stays uninitialised, which also
            // blocks TryGenerate.
            if (barIndex < len) return;

            int start = barIndex - len + 1;

            // Slopes of price closes and body-delta over window len
            decimal price_slope = Slope(_closes, start, len);
            decimal delta_slope = Slope(_deltas, start, len);
            // Positive when closes rise faster than deltas (or fall more slowly), negative in the
            // opposite case.
            decimal divergence = price_slope - delta_slope;

            // EMA smoothing
            if (!_emaInit)
            {
                // On the first computed bar both values equal the divergence, so no crossover can
                // occur on that bar.
                _emaPrev = divergence;
                _emaInit = true;
            }
            else
            {
                _emaPrev = _emaCurr;
            }
            // Example: previous 0.01 and divergence 0.06 give 0.2·0.06 + 0.8·0.01 = 0.02, which
            // reaches the band and sets up a short.
            _emaCurr = Alpha * divergence + (1m - Alpha) * _emaPrev;
        }

        public bool TryGenerate(int barIndex, out SignalDto? signal)
        {
            signal = null;
            if (!_ui.DivergenceEnable || !_emaInit) return false;

            // Cooldown check
            if (barIndex - _lastSignalBar < CoolDownBars) return false;

            // Crossovers on EMA vs ±threshold
            bool short_setup = _emaPrev <  Threshold && _emaCurr >= Threshold;
            // Each setup needs the EMA to cross the band edge on this update, not merely stay
            // beyond it. Both cannot hold at once, since the current value cannot be both ≥ 0.02
            // and ≤ -0.02.
            bool long_setup  = _emaPrev > -Threshold && _emaCurr <= -Threshold;

            if (!short_setup && !long_setup) return false;

            // Channel activeness filter (any trading channel slope agrees with trade direction)
            if (!_ui.DivergenceChannelIndependent)
            {
                if (!PassesChannelFilter(barIndex, short_setup, long_setup))
                    return false;
            }

            // Require local extremes on 3 bars window
            bool extremeOk = false;
            if (short_setup)
            {
                decimal h = _highs[barIndex];
                // A short needs the bar's high to be at least each of the two previous highs; ties
                // count.
                extremeOk = h >= _highs[barIndex - 1] && h >= _highs[barIndex - 2];
            }
            else if (long_setup)
            {
                decimal l = _lows[barIndex];
                extremeOk = l <= _lows[barIndex - 1] && l <= _lows[barIndex - 2];
            }

            if (!extremeOk) return false;

            // Update last signal bar (cooldown)
            _lastSignalBar = barIndex;

            // Build SignalDto — honor DivergenceOppositeSignal
            bool longChosen = short_setup ? _ui.DivergenceOppositeSignal : !_ui.DivergenceOppositeSignal;
            // With DivergenceOppositeSignal off, a short setup yields a short signal and a long
            // setup a long one; with it on, both are reversed. The cooldown was stamped just
            // before, so reversed signals count toward it too.
            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = longChosen ? _lows[barIndex] : _highs[barIndex],
                Direction = longChosen ? 1 : -1,
                Type = Name
            };
            return true;
        }

        /// <summary>
        /// Returns true at the first of trading channels 0 to 2 that slopes the trade's way and
        /// holds the bar's extreme inside its band; missing channels are skipped, and false means
        /// none matched.
        /// </summary>
        private bool PassesChannelFilter(int barIndex, bool shortSetup, bool longSetup)
        {
            for (int i = 0; i < 3; i++)
            {
                if (!_channels.TryGetTradingChannel(i, out var ch) || ch == null)
                    continue;

                try
                {
                    // An exception from this channel's queries drops only this channel from the
                    // check instead of ending the filter.
                    decimal slope = ch.GetSlopeAt(barIndex);

                    if (shortSetup && slope < 0m)
                    {
                        // Short: Price near resistance bounds
                        decimal upperInner = ch.GetInnerUpper(barIndex);
                        decimal upperOuter = ch.GetOuterUpper(barIndex);
                        // Short side: the high must lie between the inner and outer upper bounds,
                        // both ends inclusive.
                        bool inBound = _highs[barIndex] >= upperInner && _highs[barIndex] <= upperOuter;
                        if (inBound) return true;
                    }
                    else if (longSetup && slope > 0m)
                    {
                        // Long: Price near support bounds
                        decimal lowerInner = ch.GetInnerLower(barIndex);
                        decimal lowerOuter = ch.GetOuterLower(barIndex);
                        bool inBound = _lows[barIndex] <= lowerInner && _lows[barIndex] >= lowerOuter;
                        if (inBound) return true;
                    }
                }
                catch
                {
                    // defensive
                }
            }
            return false;
        }

        /// <summary>
        /// Least-squares slope of series[start..start+len-1] against x = 0..len-1, per bar.
        /// Example: values 1, 3, 5 give slope 2. The zero-denominator return occurs only for len
        /// below 2.
        /// </summary>
        private static decimal Slope(IReadOnlyList<decimal> series, int start, int len)
        {
            decimal sumX = 0m, sumY = 0m, sumXY = 0m, sumXX = 0m;
            for (int i = 0; i < len; i++)
            {
                decimal val = series[start + i];
                sumX += i;
                sumY += val;
                sumXY += i * val;
                sumXX += i * i;
            }
            decimal n = len;
            decimal denom = (n * sumXX - sumX * sumX);
            if (denom == 0) return 0m;
            return (n * sumXY - sumX * sumY) / denom;
        }
    }
}
