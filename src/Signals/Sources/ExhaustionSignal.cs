/*
 * Detects exhaustion at a trading-channel edge: a bar reaches into the lower or upper band and
 * closes away from it. The half of that bar toward the edge must carry little volume compared with
 * the other half. TryGenerate runs the whole test per bar from the upper- and lower-half volume
 * series. Adaptive mode compares the half-volume ratio with a fixed 0.4; manual mode compares it
 * with a discounted average over a lookback window. Channel 0 is required, and the
 * channel-agreement filter applies as well. Update does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals.Sources
{
    /// <summary>
    /// Identifies exhaustion by checking for volume distribution between bar halves.
    /// It fires at a channel edge when the half of the bar toward that edge carries little volume
    /// compared with the other half.
    /// </summary>
    public sealed class ExhaustionSignal : ISignalSource
    {
        private readonly ExhaustionSignalParameter _p;
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _opens, _closes, _highs, _lows;
        private readonly IReadOnlyList<decimal> _upperHalfVolumes, _lowerHalfVolumes;

        public ExhaustionSignal(
            string name,
            ExhaustionSignalParameter parameter,
            ChannelManager channelManager,
            ParameterDefinitions uiParams,
            IReadOnlyList<decimal> opens,
            IReadOnlyList<decimal> highs,
            IReadOnlyList<decimal> lows,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<decimal> upperHalfVolumes,
            IReadOnlyList<decimal> lowerHalfVolumes)
        {
            Name = name ?? parameter?.Name ?? "Exhaustion";
            _p = parameter ?? throw new ArgumentNullException(nameof(parameter));
            _channelManager = channelManager ?? throw new ArgumentNullException(nameof(channelManager));
            _ui = uiParams ?? throw new ArgumentNullException(nameof(uiParams));
            _opens = opens ?? throw new ArgumentNullException(nameof(opens));
            _highs = highs ?? throw new ArgumentNullException(nameof(highs));
            _lows = lows ?? throw new ArgumentNullException(nameof(lows));
            _closes = closes ?? throw new ArgumentNullException(nameof(closes));
            _upperHalfVolumes = upperHalfVolumes ?? throw new ArgumentNullException(nameof(upperHalfVolumes));
            _lowerHalfVolumes = lowerHalfVolumes ?? throw new ArgumentNullException(nameof(lowerHalfVolumes));
        }

        public string Name { get; }

        public void Update(int barIndex) { }

        public bool TryGenerate(int barIndex, out SignalDto? signal)
        {
            signal = null;
            // Bars needed before testing: the parameter's internal lookback in adaptive mode, the
            // manual lookback otherwise.
            int reqBars = _p.AdaptiveAutomatic ? ExhaustionSignalParameter.INTERNAL_LOOKBACK : _p.ManualLookbackPeriod;
            // With debug logging on, manual mode marks bar 50 with a marker whose type reports the
            // settings, regardless of the bar's data; without it, no such marker is made.
            if (_ui.DebugLogging && !_p.AdaptiveAutomatic && barIndex == 50)
            {
                signal = new SignalDto { BarIndex = barIndex, Price = _lows[barIndex], Direction = 1, Type = $"DEBUG_AUTO:{_p.AdaptiveAutomatic}_MANUAL:{_p.ManualLookbackPeriod}_REQ:{reqBars}" };
                return true;
            }
            // The upper bound of the index check uses the length of the upper-half volume series.
            if (barIndex < reqBars || barIndex >= _upperHalfVolumes.Count) return false;

            decimal h = _highs[barIndex];
            decimal l = _lows[barIndex];
            decimal c = _closes[barIndex];

            // Unlike the other sources, a missing channel 0 rejects the bar instead of skipping
            // the filters.
            if (!_channelManager.TryGetTradingChannel(0, out var tradingChannel) || tradingChannel == null) return false;

            // Touching the lower band means the high reaches at least the outer lower value and
            // the low reaches down to the inner lower value; the upper test mirrors this. If both
            // hold, the lower band wins and the side is Long.
            bool touchingLowerChannel = h >= tradingChannel.GetOuterLower(barIndex) && l <= tradingChannel.GetInnerLower(barIndex);
            bool touchingUpperChannel = l <= tradingChannel.GetOuterUpper(barIndex) && h >= tradingChannel.GetInnerUpper(barIndex);

            TradeSide side;
            if (touchingLowerChannel) side = TradeSide.Long;
            else if (touchingUpperChannel) side = TradeSide.Short;
            else return false;

            // The candle must close in the trade's direction; a close equal to the open fails both
            // sides.
            if (side == TradeSide.Long && c <= _opens[barIndex]) return false;
            if (side == TradeSide.Short && c >= _opens[barIndex]) return false;

            // Additional filter: Channels must agree
            if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex)) return false;

            // The target half is the one toward the touched edge: the lower half for a long at the
            // lower band, the upper half for a short at the upper band.
            decimal targetHalfVolume = side == TradeSide.Long ? _lowerHalfVolumes[barIndex] : _upperHalfVolumes[barIndex];
            decimal opposingHalfVolume = side == TradeSide.Long ? _upperHalfVolumes[barIndex] : _lowerHalfVolumes[barIndex];

            bool exhaustionFound = false;

            // A bar with no volume in the opposing half is rejected outright instead of being read
            // as a ratio of 0.
            if (opposingHalfVolume == 0) return false;

            // Example: lower-half 300 and upper-half 1000 give 0.3 for a long, which is at or
            // below the adaptive 0.4 and so counts as exhaustion.
            decimal currentRatio = SafeDivide(targetHalfVolume, opposingHalfVolume);

            if (_p.AdaptiveAutomatic)
            {
                decimal threshold = 0.4m;
                if (currentRatio <= threshold) exhaustionFound = true;
            }
            else
            {
                if (barIndex < _p.ManualLookbackPeriod) return false;
                
                // Average ratio over lookback
                decimal sumRatio = 0;
                int validBars = 0;
                // The window covers ManualLookbackPeriod bars ending with the current one, so the
                // current ratio is part of its own average; bars with an empty opposing half are
                // left out.
                for (int i = barIndex - _p.ManualLookbackPeriod + 1; i <= barIndex; i++)
                {
                    decimal tVol = side == TradeSide.Long ? _lowerHalfVolumes[i] : _upperHalfVolumes[i];
                    decimal oVol = side == TradeSide.Long ? _upperHalfVolumes[i] : _lowerHalfVolumes[i];
                    if (oVol == 0) continue;
                    sumRatio += SafeDivide(tVol, oVol);
                    validBars++;
                }

                if (validBars == 0) return false;
                
                decimal avgRatio = SafeDivide(sumRatio, validBars);
                // Example: an average ratio of 0.8 with VolumePercent 50 gives 0.8·0.5 = 0.4. A
                // VolumePercent of 100 gives 0, so only a ratio of 0 or below qualifies.
                decimal threshold = avgRatio * (1 - (_p.VolumePercent / 100m));
                
                if (currentRatio <= threshold) exhaustionFound = true;
            }

            if (!exhaustionFound) return false;

            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = side == TradeSide.Long ? _lows[barIndex] : _highs[barIndex],
                Direction = side == TradeSide.Long ? 1 : -1,
                Type = Name
            };
            return true;
        }

        /// <summary>
        /// Returns 0 for a zero denominator and clamps results to ±1000, which limits how far one
        /// bar with a tiny opposing volume can pull the manual average.
        /// </summary>
        private static decimal SafeDivide(decimal numerator, decimal denominator)
        {
            if (denominator == 0m) return 0m;
            decimal val = numerator / denominator;
            if (val > 1000m) return 1000m;
            if (val < -1000m) return -1000m;
            return val;
        }
    }
}
