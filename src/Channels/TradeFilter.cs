/*
 * Decides whether a Long or Short signal may be drawn on a bar. It first tests the bar's candle
 * against a band just outside a TradingChannel's inner lines, then tests it against the channel's
 * slope. The three CanPrintSignal overloads differ only in the settings type they read. They and
 * CanPrintSignalInTradingChannel pass the tolerance and trend flags into one of two private cores,
 * which run the same zone and slope tests; the second core adds a counter-trend bypass.
 * ChannelsAgree runs the slope test alone across up to three channels taken from a ChannelManager.
 */
using System;
using ATAS_Indikator.Core;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Channels
{
    public static class TradeFilter
    {
        /// <summary>
        /// Forwards straight to the core; unlike the ChannelSettingsNoToggle overload, no setting
        /// here can skip the checks.
        /// </summary>
        public static bool CanPrintSignal(TradingChannel channel, ChannelSettings settings, TradeSide side, int barIndex, decimal high, decimal low)
            => CanPrintSignalCore(channel, settings.SlopeTolerancePercent, settings.OnlyTradeInTrend, side, barIndex, high, low);

        public static bool CanPrintSignal(TradingChannel channel, ChannelSettingsNoToggle settings, TradeSide side, int barIndex, decimal high, decimal low)
        {
            // When Deaktivieren is set, the filter is bypassed and every bar passes without the
            // channel being read.
            if (settings.Deaktivieren) return true;
            return CanPrintSignalCore(channel, settings.SlopeTolerancePercent, settings.OnlyTradeInTrend, side, barIndex, high, low);
        }

        public static bool CanPrintSignal(TradingChannel channel, ChannelSettingsMinimal settings, TradeSide side, int barIndex, decimal high, decimal low)
            => CanPrintSignalCore(channel, settings.SlopeTolerancePercent, settings.OnlyTradeInTrend, side, barIndex, high, low);

        /// <summary>
        /// Works like the NoToggle CanPrintSignal, but also passes AllowCounterTrendSignals, which
        /// can waive the direction check.
        /// </summary>
        public static bool CanPrintSignalInTradingChannel(TradingChannel channel, ChannelSettingsNoToggle settings, TradeSide side, int barIndex, decimal high, decimal low, decimal close)
        {
            if (settings.Deaktivieren) return true;
            return CanPrintSignalInTradingChannelCore(channel, settings.SlopeTolerancePercent, settings.OnlyTradeInTrend, settings.AllowCounterTrendSignals, side, barIndex, high, low, close);
        }

        /// <summary>
        /// Same zone and slope rules as CanPrintSignalCore plus the counter-trend bypass, so a
        /// change to either rule must be made in both cores.
        /// </summary>
        private static bool CanPrintSignalInTradingChannelCore(TradingChannel channel, decimal slopeTolerancePercent, bool onlyTradeInTrend, bool allowCounterTrendSignals, TradeSide side, int barIndex, decimal high, decimal low, decimal close)
        {
            var upper = channel.GetInnerUpper(barIndex);
            var lower = channel.GetInnerLower(barIndex);
            var outerUpper = channel.GetOuterUpper(barIndex);
            var outerLower = channel.GetOuterLower(barIndex);

            bool candleInInnerZone = false;
            if (side == TradeSide.Long) { var zoneBottom = outerLower; var zoneTop = lower; candleInInnerZone = (high >= zoneBottom && low <= zoneTop); }
            else if (side == TradeSide.Short) { var zoneBottom = upper; var zoneTop = outerUpper; candleInInnerZone = (low <= zoneTop && high >= zoneBottom); }
            // Any side other than Long or Short leaves the flag false and is rejected.
            if (!candleInInnerZone) return false;

            bool isRange;
            decimal slope;
            // IsRange catches its own out-of-range error and reports a range, so this catch is
            // what rejects the bar when GetSlopeAt throws.
            try { isRange = channel.IsRange(barIndex, slopeTolerancePercent); slope = channel.GetSlopeAt(barIndex); }
            catch (ArgumentOutOfRangeException) { return false; }
            // A flat channel (see TradingChannel.IsRange) is rejected only when trend-only trading
            // is on; otherwise a range accepts both sides.
            if (isRange && onlyTradeInTrend) return false;
            // Counter-trend permission skips the direction check below, but a range with
            // trend-only trading has already been rejected above.
            if (allowCounterTrendSignals) return true;
            if (!isRange)
            {
                // In a trend, the signal must follow the slope: a rising channel rejects Short and
                // a falling one rejects Long.
                if (slope > 0m && side == TradeSide.Short) return false;
                if (slope < 0m && side == TradeSide.Long) return false;
            }
            return true;
        }

        private static bool CanPrintSignalCore(TradingChannel channel, decimal slopeTolerancePercent, bool onlyTradeInTrend, TradeSide side, int barIndex, decimal high, decimal low)
        {
            var upper = channel.GetInnerUpper(barIndex);
            var lower = channel.GetInnerLower(barIndex);
            var outerUpper = channel.GetOuterUpper(barIndex);
            var outerLower = channel.GetOuterLower(barIndex);

            bool candleInInnerZone = false;
            if (side == TradeSide.Long) { var zoneBottom = outerLower; var zoneTop = lower; candleInInnerZone = (high >= zoneBottom && low <= zoneTop); }
            else if (side == TradeSide.Short) { var zoneBottom = upper; var zoneTop = outerUpper; candleInInnerZone = (low <= zoneTop && high >= zoneBottom); }
            if (!candleInInnerZone) return false;

            bool isRange;
            decimal slope;
            try { isRange = channel.IsRange(barIndex, slopeTolerancePercent); slope = channel.GetSlopeAt(barIndex); }
            catch (ArgumentOutOfRangeException) { return false; }
            if (isRange && onlyTradeInTrend) return false;
            if (!isRange)
            {
                if (slope > 0m && side == TradeSide.Short) return false;
                if (slope < 0m && side == TradeSide.Long) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when every non-null channel from 0 to 2 passes. A range passes unless
        /// that channel's OnlyTradeInTrend is set, and a trending channel must not slope against
        /// the side. If all three channels are null, the result is true. No zone test is done here.
        /// </summary>
        public static bool ChannelsAgree(ChannelManager manager, ParameterDefinitions parameters, TradeSide side, int barIndex)
        {
            if (manager == null) throw new ArgumentNullException(nameof(manager));
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));
            // Only Kanal1's AllowCounterTrendSignals is read, and when it is set the check is
            // skipped for all three channels.
            if (parameters.Kanal1.AllowCounterTrendSignals) return true;
            for (var i = 0; i < 3; i++)
            {
                var channel = manager.Get(i);
                if (channel == null) continue;
                (decimal tolerance, bool onlyInTrend) = i switch
                {
                    0 => (parameters.Kanal1.SlopeTolerancePercent, parameters.Kanal1.OnlyTradeInTrend),
                    1 => (parameters.Kanal2.SlopeTolerancePercent, parameters.Kanal2.OnlyTradeInTrend),
                    2 => (parameters.Kanal3.SlopeTolerancePercent, parameters.Kanal3.OnlyTradeInTrend),
                    _ => throw new InvalidOperationException()
                };
                bool isRange;
                decimal slope;
                // An out-of-range bar on any one channel rejects the whole check.
                try { isRange = channel.IsRange(barIndex, tolerance); slope = channel.GetSlopeAt(barIndex); }
                catch (ArgumentOutOfRangeException) { return false; }
                if (onlyInTrend && isRange) return false;
                if (!onlyInTrend && isRange) continue;
                if (slope > 0m && side == TradeSide.Short) return false;
                if (slope < 0m && side == TradeSide.Long) return false;
            }
            return true;
        }
    }
}
