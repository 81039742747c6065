/*
 * Keeps a running sum of bar deltas and emits a signal in the sum's direction once its magnitude
 * reaches the configured threshold, then restarts the sum from zero. Update adds each bar's delta
 * at most once, tracked by the last bar index it processed. TryGenerate calls Update itself, so a
 * caller may call either method or both for a bar. The shared trading-channel filters run before
 * the signal is built.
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
    /// Signal source that sums bar deltas and fires once the running total reaches the threshold in
    /// either direction.
    /// </summary>
    public sealed class CumulativeDeltaSignal : ISignalSource
    {
        private readonly CumulativeDeltaSignalParameter _p;
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _opens, _highs, _lows, _closes, _volumes, _deltas;
        private readonly IReadOnlyList<DateTime> _times;
        /// <summary>
        /// Running delta total since the first bar or since the last emitted signal.
        /// </summary>
        private decimal _cumulativeDelta;
        /// <summary>
        /// Highest bar whose delta is already in the sum; bars at or below it are skipped, so
        /// revisiting an earlier index never changes the sum.
        /// </summary>
        private int _lastCalculatedBar = -1;

        public CumulativeDeltaSignal(
            string name,
            CumulativeDeltaSignalParameter parameter,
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
            Name = name ?? parameter?.Name ?? "CumulativeDelta";
            _p = parameter ?? throw new ArgumentNullException(nameof(parameter));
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

        public void Update(int barIndex)
        {
            if (barIndex <= _lastCalculatedBar)
                return; // Avoid double-counting if TryGenerate calls this

            // Reached only while _lastCalculatedBar is still -1, so this sets the starting value
            // instead of adding to it.
            if (barIndex == 0)
            {
                _cumulativeDelta = _deltas[barIndex];
            }
            else
            {
                _cumulativeDelta += _deltas[barIndex];
            }
            _lastCalculatedBar = barIndex;
        }

        public bool TryGenerate(int barIndex, out SignalDto? signal)
        {
            signal = null;
            if (barIndex < 0 || barIndex >= _deltas.Count) return false;

            Update(barIndex);

            // Example: threshold 500 and deltas 200, 150, 180 give sums 200, 350, 530, so the
            // third bar fires Long.
            if (Math.Abs(_cumulativeDelta) < _p.Threshold)
                return false;

            // A sum of exactly zero passes only with a threshold of zero or below, and then counts
            // as Short.
            TradeSide side = _cumulativeDelta > 0 ? TradeSide.Long : TradeSide.Short;

            // TRADING CHANNEL FILTER
            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, side, barIndex, _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                    return false;
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex))
                    return false;
            }

            // The sum is cleared only after a signal is built; _lastCalculatedBar is left as is,
            // so the next bar's delta starts a fresh accumulation.
            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = side == TradeSide.Long ? _lows[barIndex] : _highs[barIndex],
                Direction = side == TradeSide.Long ? 1 : -1,
                Type = Name
            };
            
            // Reset Cumulative Delta upon firing
            _cumulativeDelta = 0m;
            return true;
        }
    }
}
