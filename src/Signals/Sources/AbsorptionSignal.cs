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
    /// Absorption at the candle's end: in the lower zone (half or third, by KerzenZone) selling
    /// at the bid that outweighs buying is absorbed at the low, a long signal; in the upper zone
    /// buying at the ask that outweighs selling is absorbed at the high, a short signal. The
    /// superiority is (stronger − weaker) / (both) in percent and must reach UberlegenheitPercent,
    /// or with AdaptiveAutomatic the average superiority of the last ManualLookbackPeriod bars
    /// times AdaptiveFactor.
    /// </summary>
    public sealed class AbsorptionSignal : ISignalSource
    {
        private readonly AbsorptionSignalParameter _p;
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _opens, _highs, _lows, _closes;
        private readonly IReadOnlyList<decimal> _lowerZoneBids, _lowerZoneAsks, _upperZoneBids, _upperZoneAsks;
        private readonly Queue<decimal> _history = new();
        private decimal _threshold;

        public AbsorptionSignal(
            string name,
            AbsorptionSignalParameter parameter,
            ChannelManager channelManager,
            ParameterDefinitions uiParams,
            IReadOnlyList<decimal> opens,
            IReadOnlyList<decimal> highs,
            IReadOnlyList<decimal> lows,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<decimal> lowerZoneBids,
            IReadOnlyList<decimal> lowerZoneAsks,
            IReadOnlyList<decimal> upperZoneBids,
            IReadOnlyList<decimal> upperZoneAsks)
        {
            Name = name ?? parameter?.Name ?? "Absorption";
            _p = parameter ?? throw new ArgumentNullException(nameof(parameter));
            _channelManager = channelManager ?? throw new ArgumentNullException(nameof(channelManager));
            _ui = uiParams ?? throw new ArgumentNullException(nameof(uiParams));
            _opens = opens ?? throw new ArgumentNullException(nameof(opens));
            _highs = highs ?? throw new ArgumentNullException(nameof(highs));
            _lows = lows ?? throw new ArgumentNullException(nameof(lows));
            _closes = closes ?? throw new ArgumentNullException(nameof(closes));
            _lowerZoneBids = lowerZoneBids ?? throw new ArgumentNullException(nameof(lowerZoneBids));
            _lowerZoneAsks = lowerZoneAsks ?? throw new ArgumentNullException(nameof(lowerZoneAsks));
            _upperZoneBids = upperZoneBids ?? throw new ArgumentNullException(nameof(upperZoneBids));
            _upperZoneAsks = upperZoneAsks ?? throw new ArgumentNullException(nameof(upperZoneAsks));
        }

        public string Name { get; }

        /// <summary>
        /// Fixes the bar's threshold from the bars before it, then adds the bar to the history.
        /// </summary>
        public void Update(int barIndex)
        {
            if (barIndex < 0 || barIndex >= _lowerZoneBids.Count) return;
            _threshold = _p.AdaptiveAutomatic && _history.Count > 0
                ? _history.Average() * (decimal)_p.AdaptiveFactor
                : _p.UberlegenheitPercent;
            _history.Enqueue(Math.Max(Superiority(_lowerZoneBids[barIndex], _lowerZoneAsks[barIndex]), Superiority(_upperZoneAsks[barIndex], _upperZoneBids[barIndex])));
            while (_history.Count > _p.ManualLookbackPeriod) _history.Dequeue();
        }

        public bool TryGenerate(int barIndex, out SignalDto? signal)
        {
            signal = null;
            if (barIndex < 0 || barIndex >= _lowerZoneBids.Count) return false;

            decimal longSup = Superiority(_lowerZoneBids[barIndex], _lowerZoneAsks[barIndex]);
            decimal shortSup = Superiority(_upperZoneAsks[barIndex], _upperZoneBids[barIndex]);
            TradeSide side = longSup >= shortSup ? TradeSide.Long : TradeSide.Short;
            decimal sup = Math.Max(longSup, shortSup);
            if (sup <= 0m || sup < _threshold) return false;

            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, side, barIndex, _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                    return false;
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex))
                    return false;
            }

            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = side == TradeSide.Long ? _lows[barIndex] : _highs[barIndex],
                Direction = side == TradeSide.Long ? 1 : -1,
                Type = Name
            };
            return true;
        }

        /// <summary>How far the absorbed side outweighs the other, in percent (0 when it does not).</summary>
        private static decimal Superiority(decimal absorbed, decimal other)
            => absorbed + other > 0m ? Math.Max(0m, (absorbed - other) / (absorbed + other) * 100m) : 0m;
    }
}
