/*
 * Emits a signal when a bar's absolute delta-to-volume ratio reaches a multiple of an exponential
 * moving average of that ratio. Update folds each bar's ratio into the average, and TryGenerate
 * compares the current ratio against it. The direction comes from the delta's sign, and the signal
 * must then pass the channel filters (when channel 0 exists) and the delta-direction validator.
 * TryGenerate returns false until Update has run at least once.
 */
using System;
using System.Collections.Generic;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals.Sources
{
    public sealed class ImbalanceSignal : ISignalSource
    {
        private readonly ImbalanceSignalParameter _p;
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        /// <summary>
        /// All bar series are indexed by barIndex and must be at least as long as _volumes, the
        /// only one whose Count is checked.
        /// </summary>
        private readonly IReadOnlyList<decimal> _opens;
        private readonly IReadOnlyList<decimal> _highs;
        private readonly IReadOnlyList<decimal> _lows;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<decimal> _volumes;
        private readonly IReadOnlyList<decimal> _deltas;
        private readonly IReadOnlyList<DateTime> _times;

        private readonly decimal[] _askHistory;
        private readonly decimal[] _bidHistory;
        private readonly decimal[] _ratioHistory;
        private readonly int _maxLookback;
        private int _idx;
        private int _valid;
        private double _avgRatioCache;
        private RegionalCache _regCache;
        private PositionCache _posCache;
        /// <summary>
        /// Exponential average of the clamped ratio; meaningful only once _emaInitImbalance is
        /// true, which TryGenerate requires.
        /// </summary>
        private decimal _emaImbalance = 0m;
        private bool _emaInitImbalance = false;
        private int _lastCalcBar = -1;

        public ImbalanceSignal(
            string name,
            ImbalanceSignalParameter parameter,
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
            // Name falls back to the parameter's name, then to "Imbalance"; the null check on the
            // parameter comes after, so a null parameter still throws.
            Name = name ?? parameter?.Name ?? "Imbalance";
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

            // Buffers get at least 20 slots even for a smaller LookbackPeriod: 5 gives 20 and 50
            // gives 50.
            _maxLookback = Math.Max(_p.LookbackPeriod, 20);
            _askHistory = new decimal[_maxLookback];
            _bidHistory = new decimal[_maxLookback];
            _ratioHistory = new decimal[_maxLookback];
        }

        public string Name { get; }

        public void Update(int barIndex)
        {
            // Bar 0 and indices past the data leave the average unchanged.
            if (barIndex <= 0 || barIndex >= _volumes.Count) return;

            // The period is fixed at 10 in automatic mode, otherwise LookbackPeriod raised to at
            // least 1. Period 10 gives an alpha of 2/11, about 0.18, while period 1 gives alpha 1,
            // so the average just copies the latest ratio.
            decimal period = _p.AdaptiveAutomatic ? 10m : Math.Max(1, _p.LookbackPeriod);
            decimal imbalanceRatio = ClampRatio(CalculateImbalanceRatio(barIndex));
            decimal alpha = 2m / (period + 1m);
            if (alpha <= 0 || alpha > 1m) alpha = 0.2m;

            if (!_emaInitImbalance)
            {
                // The first accepted bar seeds the average directly rather than being averaged
                // against zero.
                _emaImbalance = imbalanceRatio;
                _emaInitImbalance = true;
            }
            else
            {
                // With alpha 0.2, an average of 20 and a new ratio of 40 give 0.2*40 + 0.8*20 =
                // 24. Each call folds in one value, so the result depends on being called once per
                // bar, in order.
                _emaImbalance = ClampRatio((alpha * imbalanceRatio) + ((1m - alpha) * _emaImbalance));
            }
        }

        public bool TryGenerate(int barIndex, out SignalDto signal)
        {
            signal = null;
            // Needs LookbackPeriod bars of history: with LookbackPeriod 14, bars 0 to 13 never
            // signal.
            if (barIndex < _p.LookbackPeriod || barIndex >= _volumes.Count) return false;

            // If Update already ran for this bar, the average includes this bar's own ratio.
            decimal imbalanceRatio = ClampRatio(CalculateImbalanceRatio(barIndex));
            if (!_emaInitImbalance) return false;
            // Automatic mode uses 1.5; otherwise AdaptiveFactor is clamped to the range 0.1 to 10.
            decimal factor = _p.AdaptiveAutomatic ? 1.5m : (decimal)Math.Clamp(_p.AdaptiveFactor, 0.1, 10.0);
            decimal threshold = ClampRatio(_emaImbalance * factor);

            // An average of 20 with a factor of 1.5 gives a threshold of 30, so a ratio of 35
            // signals and 29 does not.
            if (imbalanceRatio < threshold) return false;

            // The ratio is an absolute value, so the direction comes from the delta's sign: a
            // positive delta gives Long, any other Short.
            var side = _deltas[barIndex] > 0m ? TradeSide.Long : TradeSide.Short;

            // Channel checks run only when channel 0 exists; otherwise the candidate goes straight
            // to the delta check.
            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, side, barIndex,
                    _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                    return false;
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex))
                    return false;
            }

            if (!DeltaDirectionValidator.ValidateDeltaDirection("Imbalance", side, barIndex, _deltas, _ui))
            {
                return false;
            }

            // Long signals sit at the bar's low, Short signals at its high.
            var price = side == TradeSide.Long ? _lows[barIndex] : _highs[barIndex];
            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = price,
                Direction = side == TradeSide.Long ? 1 : -1,
                Type = Name
            };
            return true;
        }

        private decimal CalculateImbalanceRatio(int barIndex)
        {
            // Delta -300 on volume 1000 gives |-0.3| * 100 = 30, the same as +300.
            decimal delta = _deltas[barIndex];
            decimal volume = _volumes[barIndex];
            // Zero volume gives a ratio of 0 and avoids dividing by zero.
            if (volume == 0m) return 0m;
            // Imbalance-Ratio als Absolutwert — richtungsneutral
            return Math.Abs(delta / volume) * 100m;
        }

        private static decimal ClampRatio(decimal v)
        {
            // Caps the magnitude at 1000 either way; applied to every ratio, average and threshold
            // here.
            if (v > 1000m) return 1000m;
            if (v < -1000m) return -1000m;
            return v;
        }

        private struct PositionCache
        {
            public VolumenSignalPosition Pos;
            public decimal BodyHigh, BodyLow, Mid;
            public bool Valid;
        }

        private struct RegionalCache
        {
            public decimal Ask, Bid;
            public int Bar;
            public bool Valid;
        }
    }
}
