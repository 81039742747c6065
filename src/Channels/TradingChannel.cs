/*
 * Extends LrcChannel with four band lines and a flatness test, built from the base class's per-bar
 * value, standard deviation and slope. Each line is the value plus or minus the standard deviation
 * × StandardDeviationMultiplier, shifted outward by a tick offset. TradeFilter reads these lines
 * and IsRange.
 */
using System;
using System.Collections.Generic;

namespace ATAS_Indikator.Channels
{
    public class TradingChannel : LrcChannel
    {
        /// <summary>
        /// TickSize and the multiplier are fixed here. The offsets start at 0 and can be changed
        /// later, which moves the lines on every later call.
        /// </summary>
        public TradingChannel(IReadOnlyList<decimal> prices, int window, decimal tickSize, decimal standardDeviationMultiplier = 2m) : base(prices, window) { TickSize = tickSize; StandardDeviationMultiplier = standardDeviationMultiplier; }
        public int InnerOffsetTicks { get; set; }
        public int OuterOffsetTicks { get; set; }
        public decimal TickSize { get; }
        public decimal StandardDeviationMultiplier { get; }
        /// <summary>
        /// Inner upper = value + sd × multiplier + InnerOffsetTicks × TickSize, and both branches
        /// give the same result. E.g. value 100, sd 1.5, multiplier 2 and 2 ticks of 0.25 give
        /// 103.5, and the inner lower line is 96.5. Out-of-range bars yield 0.
        /// </summary>
        public decimal GetInnerUpper(int barIndex) { try { var m = GetValueAt(barIndex); if (InnerOffsetTicks == 0) { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m + sd; } else { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m + sd + InnerOffsetTicks * TickSize; } } catch (ArgumentOutOfRangeException) { return 0; } }
        public decimal GetInnerLower(int barIndex) { try { var m = GetValueAt(barIndex); if (InnerOffsetTicks == 0) { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m - sd; } else { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m - sd - InnerOffsetTicks * TickSize; } } catch (ArgumentOutOfRangeException) { return 0; } }
        /// <summary>
        /// The outer lines use OuterOffsetTicks the same way; with 4 ticks the example gives 104
        /// and 96. The InnerOffsetTicks branch does not change the result.
        /// </summary>
        public decimal GetOuterUpper(int barIndex) { try { var m = GetValueAt(barIndex); if (InnerOffsetTicks == 0) { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m + sd + OuterOffsetTicks * TickSize; } else { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m + sd + OuterOffsetTicks * TickSize; } } catch (ArgumentOutOfRangeException) { return 0; } }
        public decimal GetOuterLower(int barIndex) { try { var m = GetValueAt(barIndex); if (InnerOffsetTicks == 0) { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m - sd - OuterOffsetTicks * TickSize; } else { var sd = GetStandardDeviationAt(barIndex) * StandardDeviationMultiplier; return m - sd - OuterOffsetTicks * TickSize; } } catch (ArgumentOutOfRangeException) { return 0; } }
        /// <summary>
        /// Bounds are inclusive; IsInsideOuter works the same way on the outer lines.
        /// </summary>
        public bool IsInsideInner(int barIndex, decimal price) => price <= GetInnerUpper(barIndex) && price >= GetInnerLower(barIndex);
        public bool IsInsideOuter(int barIndex, decimal price) => price <= GetOuterUpper(barIndex) && price >= GetOuterLower(barIndex);
        /// <summary>
        /// True when the candle's span overlaps the inner band anywhere.
        /// </summary>
        public bool TouchesInnerZone(int barIndex, decimal high, decimal low) => high >= GetInnerLower(barIndex) && low <= GetInnerUpper(barIndex);
        /// <summary>
        /// The channel counts as flat when |slope| &lt; TickSize × tolerancePercent / 100. E.g.
        /// tick 0.25 and 10% give a limit of 0.025, so a slope of 0.02 is a range and 0.03 a trend.
        /// Out-of-range bars count as a range.
        /// </summary>
        public bool IsRange(int barIndex, decimal tolerancePercent) { try { return Math.Abs(GetSlopeAt(barIndex)) < TickSize * (tolerancePercent / 100.0m); } catch (ArgumentOutOfRangeException) { return true; } }
    }
}
