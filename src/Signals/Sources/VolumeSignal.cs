/*
 * Signal source with no per-bar state. It fires when the volume in a chosen part of the bar
 * reaches VolumeFactor times the average of that same volume over the preceding LookbackPeriod
 * bars. The direction comes from the bar's delta sign, and the candidate then passes the channel
 * filters (when channel 0 exists) and the delta-direction validator. SignalPosition decides both
 * which volume series is compared and where on the bar the signal price lands.
 */
using System;
using System.Collections.Generic;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals.Sources
{
    public sealed class VolumeSignal : ISignalSource
    {
        private readonly VolumeSignalParameter _p;
        private readonly ChannelManager _channelManager;
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _opens;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<decimal> _highs;
        private readonly IReadOnlyList<decimal> _lows;
        private readonly IReadOnlyList<decimal> _volumes;
        /// <summary>
        /// Per-bar volume in the upper and lower parts of the bar, picked by SignalPosition; like
        /// the other series they must cover every index below _volumes.Count.
        /// </summary>
        private readonly IReadOnlyList<decimal> _upperHalfVolumes;
        private readonly IReadOnlyList<decimal> _lowerHalfVolumes;
        private readonly IReadOnlyList<decimal> _deltas;
        private readonly IReadOnlyList<DateTime> _times;

        public VolumeSignal(
            string name,
            VolumeSignalParameter parameter,
            ChannelManager channelManager,
            ParameterDefinitions uiParams,
            IReadOnlyList<decimal> opens,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<decimal> highs,
            IReadOnlyList<decimal> lows,
            IReadOnlyList<decimal> volumes,
            IReadOnlyList<decimal> upperHalfVolumes,
            IReadOnlyList<decimal> lowerHalfVolumes,
            IReadOnlyList<decimal> deltas,
            IReadOnlyList<DateTime> times)
        {
            Name = name ?? parameter?.Name ?? "Volume";
            _p = parameter ?? throw new ArgumentNullException(nameof(parameter));
            _channelManager = channelManager ?? throw new ArgumentNullException(nameof(channelManager));
            _ui = uiParams ?? throw new ArgumentNullException(nameof(uiParams));
            _opens = opens ?? throw new ArgumentNullException(nameof(opens));
            _closes = closes ?? throw new ArgumentNullException(nameof(closes));
            _highs = highs ?? throw new ArgumentNullException(nameof(highs));
            _lows = lows ?? throw new ArgumentNullException(nameof(lows));
            _volumes = volumes ?? throw new ArgumentNullException(nameof(volumes));
            _upperHalfVolumes = upperHalfVolumes ?? throw new ArgumentNullException(nameof(upperHalfVolumes));
            _lowerHalfVolumes = lowerHalfVolumes ?? throw new ArgumentNullException(nameof(lowerHalfVolumes));
            _deltas = deltas ?? throw new ArgumentNullException(nameof(deltas));
            _times = times ?? throw new ArgumentNullException(nameof(times));
        }

        public string Name { get; }

        public void Update(int barIndex)
        {
            // No-Op: Volume-Signal ist zustandslos
        }

        public bool TryGenerate(int barIndex, out SignalDto signal)
        {
            signal = null;
            // Indices below LookbackPeriod are skipped, so the whole window of earlier bars always
            // exists.
            if (barIndex < _p.LookbackPeriod || barIndex >= _volumes.Count) return false;

            // Bestimme Richtung aus Delta
            decimal deltaValue = _deltas[barIndex];
            // A delta of exactly zero counts as Short.
            var side = deltaValue > 0 ? TradeSide.Long : TradeSide.Short;

            // Wähle relevantes Volume aus (abhängig von Richtung)
            decimal relevantVol = GetRelevantVolume(barIndex, side);

            // Berechne durchschnittliches Volume aus vorangegangenen Bars (Rolling Window)
            decimal sumVolume = 0m;
            int windowCount = 0;
            // The window holds only earlier bars, never the current one: for bar 10 with
            // LookbackPeriod 3 it sums bars 9, 8 and 7.
            for (int i = 1; i <= _p.LookbackPeriod; i++)
            {
                int lookBackIdx = barIndex - i;
                if (lookBackIdx >= 0 && lookBackIdx < _volumes.Count)
                {
                    sumVolume += GetRelevantVolume(lookBackIdx, side);
                    windowCount++;
                }
            }
            // With a LookbackPeriod of zero or less the loop adds nothing and no signal is made.
            if (windowCount == 0) return false;
            // Window volumes of 100, 200 and 300 average 200. With a VolumeFactor of 1.5 the bar
            // needs at least 300, so 320 passes and 290 fails.
            decimal avgVolume = sumVolume / windowCount;

            // Volume-Faktor-Prüfung
            if (relevantVol < avgVolume * (decimal)_p.VolumeFactor)
            {
                return false;
            }

            // Kanalprüfung (TCSperre-Prüfung)
            if (_channelManager.TryGetTradingChannel(0, out var tradingChannel) && tradingChannel != null)
            {
                if (!TradeFilter.CanPrintSignalInTradingChannel(tradingChannel, _ui.Kanal1, side, barIndex,
                    _highs[barIndex], _lows[barIndex], _closes[barIndex]))
                {
                    return false;
                }
                if (!TradeFilter.ChannelsAgree(_channelManager, _ui, side, barIndex))
                {
                    return false;
                }
            }

            // Delta-Richtungsfilterung
            if (!DeltaDirectionValidator.ValidateDeltaDirection("Volume", side, barIndex, _deltas, _ui))
            {
                return false;
            }

            // Preispunkt wählen
            decimal price = GetSignalPrice(barIndex, side);
            signal = new SignalDto
            {
                BarIndex = barIndex,
                Price = price,
                Direction = side == TradeSide.Long ? 1 : -1,
                Type = Name
            };
            return true;
        }

        private decimal GetRelevantVolume(int barIndex, TradeSide side)
        {
            // Upper wick and upper half compare upper-part volume; lower wick and lower half
            // compare lower-part volume; every other position uses the full bar volume.
            return _p.SignalPosition switch
            {
                VolumenSignalPosition.ObererDocht or VolumenSignalPosition.ObereHaelfte => _upperHalfVolumes[barIndex],
                VolumenSignalPosition.UntererDocht or VolumenSignalPosition.UntereHaelfte => _lowerHalfVolumes[barIndex],
                _ => _volumes[barIndex]
            };
        }

        private decimal GetSignalPrice(int barIndex, TradeSide side)
        {
            // With high 110, low 100, open 102 and close 108: GanzeKerze gives 108, Kerzenkoerper
            // 105, ObererDocht 110, UntererDocht 100, ObereHaelfte 107.5 and UntereHaelfte 102.5.
            // KerzenhochTief puts Long at the high and Short at the low, while AutoDocht does the
            // reverse. Any other position falls back to the close.
            return _p.SignalPosition switch
            {
                VolumenSignalPosition.GanzeKerze => _closes[barIndex],
                VolumenSignalPosition.Kerzenkoerper => (_opens[barIndex] + _closes[barIndex]) / 2m,
                VolumenSignalPosition.ObererDocht => _highs[barIndex],
                VolumenSignalPosition.UntererDocht => _lows[barIndex],
                VolumenSignalPosition.ObereHaelfte => _highs[barIndex] - (_highs[barIndex] - _lows[barIndex]) / 4m,
                VolumenSignalPosition.UntereHaelfte => _lows[barIndex] + (_highs[barIndex] - _lows[barIndex]) / 4m,
                VolumenSignalPosition.KerzenhochTief => side == TradeSide.Long ? _highs[barIndex] : _lows[barIndex],
                VolumenSignalPosition.AutoDocht => side == TradeSide.Long ? _lows[barIndex] : _highs[barIndex],
                _ => _closes[barIndex]
            };
        }
    }
}
