/*
 * Emits a signal when a single bar's delta reaches a threshold in size: long for positive delta,
 * short for negative, subject to the shared trading-channel filters. The threshold is either the
 * fixed parameter or, in adaptive mode, an exponential average of absolute delta maintained by
 * Update, times a multiplier. TryGenerate does not call Update, so the adaptive threshold reflects
 * whichever bars the caller has passed to Update so far.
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
    /// Simple per‑bar delta threshold signal. Fires when |_deltas[index]| >= Threshold.
    /// Direction: positive delta → long (buy) signal, negative → short (sell) signal.
    /// </summary>
    public sealed class DeltaSignal : ISignalSource
    {
        private readonly DeltaSignalParameter _p;
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _opens, _highs, _lows, _closes,
                                               _volumes, _deltas;
        private readonly IReadOnlyList<DateTime> _times;
        /// <summary>
        /// EMA of absolute bar delta; meaningful only once _emaInitAbs is true.
        /// </summary>
        private decimal _emaAbsDelta = 0m;
        private bool _emaInitAbs = false;

        public DeltaSignal(
            string name,
            DeltaSignalParameter parameter,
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
            Name = name ?? parameter?.Name ?? "Delta";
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
            // Bar 0 and indices outside the series are never folded into the average.
            if (_p.AdaptiveAutomatic && barIndex > 0 && barIndex < _deltas.Count)
            {
                decimal absDelta = Math.Abs(_deltas[barIndex]);
                // Standard EMA weight: a lookback of 19 gives a = 2/20 = 0.1.
                decimal a = 2m / (_p.LookbackPeriod + 1);
                if (!_emaInitAbs)
                {
                    // The first folded-in bar seeds the average directly rather than blending it
                    // with zero.
                    _emaAbsDelta = absDelta;
                    _emaInitAbs = true;
                }
                else
                {
                    // Example: average 400, new absolute delta 600 and a = 0.1 give 0.1·600 +
                    // 0.9·400 = 420.
                    _emaAbsDelta = a * absDelta + (1m - a) * _emaAbsDelta;
                }
            }
        }

        public bool TryGenerate(int barIndex, out SignalDto? signal)
        {
            signal = null;
            if (barIndex <= 0 || barIndex >= _deltas.Count) return false;

            decimal delta = _deltas[barIndex];
            // Until the adaptive average is seeded, the fixed Threshold applies even in adaptive
            // mode. Example: average 400 and multiplier 1.5 give 600, so a delta of -650 fires
            // Short and +550 does not.
            decimal threshold = (_p.AdaptiveAutomatic && _emaInitAbs) ? (_emaAbsDelta * _p.ThresholdMultiplier) : _p.Threshold;
            
            // A delta of zero passes only with a threshold of zero or below, and then becomes
            // Short.
            if (Math.Abs(delta) < threshold) return false;

            TradeSide side = delta > 0m ? TradeSide.Long : TradeSide.Short;

            // TRADING CHANNEL FILTER
            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, side, barIndex, _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                    return false;
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex))
                    return false;
            }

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
