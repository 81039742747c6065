/*
 * Estimates one bar's bid and ask volume from its total volume and delta, and emits a signal when
 * the larger side outweighs the smaller by a threshold. TryGenerate runs the whole test for a
 * single bar. It applies a volume gate, which is fixed or, in automatic mode, 75% of a rolling
 * 50-bar average. It then checks the imbalance ratio and the trading-channel filters shared with
 * the other sources. The only state is the rolling volume buffer, which TryGenerate fills itself,
 * so in automatic mode no signal appears until it has seen 50 bars with nonzero volume. Update
 * does nothing.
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
    /// Uses bid/ask volume symmetry to confirm market balance/momentum.
    /// It fires when one side of the bar's volume outweighs the other by a ratio threshold, after a
    /// minimum-volume gate.
    /// </summary>
    public sealed class BidAskVolumeRatioSignal : ISignalSource
    {
        private readonly BidAskVolumeRatioSignalParameter _p;
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _opens, _highs, _lows, _closes, _volumes, _deltas;
        private readonly IReadOnlyList<DateTime> _times;

        /// <summary>
        /// Volumes of the bars TryGenerate has examined in automatic mode, oldest first, capped at
        /// AUTO_VOL_LOOKBACK entries.
        /// </summary>
        private readonly Queue<decimal> _volumeBuffer = new Queue<decimal>();
        private const int AUTO_VOL_LOOKBACK = 50;

        public BidAskVolumeRatioSignal(
            string name,
            BidAskVolumeRatioSignalParameter parameter,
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
            Name = name ?? parameter?.Name ?? "BidAskVolumeRatio";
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
        public void Update(int barIndex) { /* BidAskVolumeRatio doesn't need iterative updates */ }

        public bool TryGenerate(int barIndex, out SignalDto? signal)
        {
            signal = null;
            // Bar 0 is never evaluated, and an index past the end of the volume series yields no
            // signal rather than an exception.
            if (barIndex < 1 || barIndex >= _volumes.Count) return false;

            decimal totalVol = _volumes[barIndex];
            decimal deltaVol = _deltas[barIndex];

            // The metric only exists if bid vs ask actually executed volume
            if (totalVol == 0m) return false;

            decimal min_vol;
            if (_p.Automatik)
            {
                // Only bars that passed the zero-volume check reach the buffer, so the average
                // ignores empty bars. Trimming before the count check keeps the window at exactly
                // 50 once it is full.
                _volumeBuffer.Enqueue(totalVol);
                if (_volumeBuffer.Count > AUTO_VOL_LOOKBACK) _volumeBuffer.Dequeue();
                if (_volumeBuffer.Count < AUTO_VOL_LOOKBACK) return false;
                decimal avgVol = _volumeBuffer.Average();
                // Example: an average of 800 gives a minimum of 600, so a bar of 550 is rejected.
                min_vol = avgVol * 0.75m;
                if (totalVol < min_vol) return false;
            }
            else
            {
                min_vol = _p.MinVolume;
                if (totalVol < min_vol) return false;
            }

            // Calculate specific Bid/Ask volumes
            // Assuming delta is positive when Bid > Ask
            decimal bid_vol = Math.Max(0m, (totalVol + deltaVol) / 2m);
            decimal ask_vol = Math.Max(0m, (totalVol - deltaVol) / 2m);

            // Example: total 1000 and delta 400 give bid 700 and ask 300, ratio 700/300 ≈ 2.33,
            // which passes the automatic 1.5 threshold. Flooring the divisor at 1 avoids division
            // by zero when one side is empty: total 10 and delta 10 give bid 10, ask 0 and ratio
            // 10.
            decimal ratio = Math.Max(bid_vol, ask_vol) / Math.Max(1m, Math.Min(bid_vol, ask_vol));
            decimal threshold;
            if (_p.Automatik)
            {
                threshold = 1.5m;
                if (ratio < threshold) return false;
            }
            else
            {
                threshold = _p.Threshold;
                if (ratio < threshold) return false;
            }

            // Equal bid and ask give ratio 1, which fails any threshold above 1; if such a tie
            // still passes, it is treated as Short.
            TradeSide side = bid_vol > ask_vol ? TradeSide.Long : TradeSide.Short;

            // TRADING CHANNEL FILTER
            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, side, barIndex, _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                    return false;
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex))
                    return false;
            }

            // Long signals are placed at the bar low and short ones at the bar high.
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
