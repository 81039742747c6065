/*
 * Looks for a three-bar reversal: two candles in one direction, then a candle the other way. That
 * last candle's delta must agree with the new direction, and its extreme must reach at least as
 * far as the previous bar's. The sign of the current delta picks the side to test. The shared
 * trading-channel filters run next, and only then is the candle pattern checked. It keeps no state
 * between calls, takes no parameter object, and requires a non-null name.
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
    public sealed class DeltaTurnaroundSignal : ISignalSource
    {
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _opens, _highs, _lows, _closes, _volumes, _deltas;
        private readonly IReadOnlyList<DateTime> _times;

        public DeltaTurnaroundSignal(
            string name,
            ChannelManager channelManager,
            ParameterDefinitions uiParams,
            IReadOnlyList<decimal> opens,
            IReadOnlyList<decimal> highs,
            IReadOnlyList<decimal> lows,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<decimal> volumes,
            IReadOnlyList<decimal> deltas,
            IReadOnlyList<DateTime> times)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            _channelManager = channelManager ?? throw new ArgumentNullException(nameof(channelManager));
            _ui = uiParams ?? throw new ArgumentNullException(nameof(uiParams));
            _opens = opens ?? throw new ArgumentNullException(nameof(opens));
            _highs = highs ?? throw new ArgumentNullException(nameof(highs));
            _lows = lows ?? throw new ArgumentNullException(nameof(lows));
            _closes = closes ?? throw new ArgumentNullException(nameof(closes));
            _volumes = volumes ?? throw new ArgumentNullException(nameof(volumes));
            _deltas = deltas ?? throw new ArgumentNullException(nameof(deltas));
            _times = times ?? throw new ArgumentNullException(nameof(times));
        }

        public string Name { get; }
        public void Update(int barIndex) { /* DeltaTurnaroundSignal has no state */ }

        public bool TryGenerate(int barIndex, out SignalDto? signal)
        {
            signal = null;
            if (barIndex < 2 || barIndex >= _deltas.Count) return false; // Need current, c-1, c-2

            decimal delta0 = _deltas[barIndex];
            // A zero delta gives no direction and so no signal.
            if (delta0 == 0m) return false;

            TradeSide side = delta0 > 0m ? TradeSide.Long : TradeSide.Short;

            // TRADING CHANNEL FILTER
            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, side, barIndex, _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                    return false;
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex))
                    return false;
            }

            int cMinus1 = barIndex - 1;
            int cMinus2 = barIndex - 2;

            // A candle whose close equals its open is neither bullish nor bearish, so a doji in
            // any of the three bars breaks the pattern.
            bool currentBullish = _closes[barIndex] > _opens[barIndex];
            bool currentBearish = _closes[barIndex] < _opens[barIndex];

            bool prev1Bearish = _closes[cMinus1] < _opens[cMinus1];
            bool prev1Bullish = _closes[cMinus1] > _opens[cMinus1];

            bool prev2Bearish = _closes[cMinus2] < _opens[cMinus2];
            bool prev2Bullish = _closes[cMinus2] > _opens[cMinus2];

            // Only the previous bar's low and high are compared; the bar two back contributes only
            // its candle direction.
            decimal curLow = _lows[barIndex];
            decimal prevLow = _lows[cMinus1];

            decimal curHigh = _highs[barIndex];
            decimal prevHigh = _highs[cMinus1];

            bool isLongSignal = false;
            bool isShortSignal = false;

            // Example long: bars c-2 and c-1 close below their opens, and bar c closes above its
            // open with delta +300. Its low of 99.50 is at or below c-1's low of 99.75, so it
            // fires.
            if (side == TradeSide.Long)
            {
                // Two red, one green, positive delta
                if (prev2Bearish && prev1Bearish && currentBullish && delta0 > 0m)
                {
                    // Actual Low Bounce
                    if (curLow <= prevLow)
                        isLongSignal = true;
                }
            }
            else
            {
                // Two green, one red, negative delta
                if (prev2Bullish && prev1Bullish && currentBearish && delta0 < 0m)
                {
                    // Actual High Rejection
                    if (curHigh >= prevHigh)
                        isShortSignal = true;
                }
            }

            // A side whose pattern fails is not tried the other way, because the delta sign has
            // already fixed the side.
            if (isLongSignal == false && isShortSignal == false)
                return false;

            // Produce a signal – price = bar low for long, high for short
            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = side == TradeSide.Long ? _lows[barIndex] : _highs[barIndex],
                Direction = side == TradeSide.Long ? 1 : -1,
                Type = Name
            };
            return true;
        }
    }
}
