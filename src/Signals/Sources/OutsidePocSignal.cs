/*
 * Signal source with no per-bar state. For each bar it takes the typical price (high + low +
 * close) / 3 as a reference level and signals Long when that level lies below the candle body,
 * Short when above. The direction then passes the channel filters and the delta-direction
 * validator. The signal price is the bar's low for Long and its high for Short.
 */
using System;
using System.Collections.Generic;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals.Sources
{
    public sealed class OutsidePocSignal : ISignalSource
    {
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        /// <summary>
        /// Indexed by barIndex; every series must be at least as long as _volumes, the only one
        /// whose Count is checked.
        /// </summary>
        private readonly IReadOnlyList<decimal> _opens;
        private readonly IReadOnlyList<decimal> _highs;
        private readonly IReadOnlyList<decimal> _lows;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<decimal> _volumes;
        private readonly IReadOnlyList<decimal> _deltas;
        private readonly IReadOnlyList<DateTime> _times;

        public OutsidePocSignal(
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
            Name = name ?? "OutsidePOC";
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
            // No-Op: OutsidePocSignal computes POC from extant bar data; no accumulation state needed
        }

        public bool TryGenerate(int barIndex, out SignalDto signal)
        {
            signal = null;
            // Unlike the lookback-based sources, bar 0 is allowed because no history is read.
            if (barIndex < 0 || barIndex >= _volumes.Count) return false;

            decimal pocPrice = GetPocFromVolume(barIndex);
            // A level of exactly 0 is treated as no data and gives no signal.
            if (pocPrice == 0m) return false;

            decimal bodyLow = Math.Min(_opens[barIndex], _closes[barIndex]);
            decimal bodyHigh = Math.Max(_opens[barIndex], _closes[barIndex]);

            TradeSide? direction = null;
            // The body bounds are inclusive. O 100, C 104, H 105, L 85 gives (105+85+104)/3 = 98,
            // below 100, so Long. With L 90 the level is exactly 100, inside the body, so there is
            // no signal. O 100, C 98, H 110, L 97 gives about 101.67, above the body, so Short.
            if (pocPrice < bodyLow) { direction = TradeSide.Long; }
            else if (pocPrice > bodyHigh) { direction = TradeSide.Short; }
            else {
                /* POC im Kerzenkörper -> kein Signal */
                return false;
            }

            // Channel filters apply only if channel 0 exists.
            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, direction.Value, barIndex,
                    _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                    return false;
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, direction.Value, barIndex))
                    return false;
            }

            if (!DeltaDirectionValidator.ValidateDeltaDirection("OutsidePoc", direction.Value, barIndex, _deltas, _ui))
            {
                return false;
            }

            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = direction == TradeSide.Long ? _lows[barIndex] : _highs[barIndex],
                Direction = direction == TradeSide.Long ? 1 : -1,
                Type = Name
            };
            return true;
        }

        private decimal GetPocFromVolume(int barIndex)
        {
            if (barIndex < 0 || barIndex >= _volumes.Count) return 0m;
            // The range check mirrors TryGenerate's; the level itself reads only this bar's high,
            // low and close.
            return (_highs[barIndex] + _lows[barIndex] + _closes[barIndex]) / 3m;
        }
    }
}
