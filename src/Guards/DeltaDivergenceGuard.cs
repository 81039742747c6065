/*
 * Flags a price/delta divergence. Update fits a least-squares slope to the last window of closes
 * and to the same window of deltas. IsActive then returns the flag from the most recent Update,
 * whatever bar index it is asked about, so Update must run for a bar before IsActive reflects it.
 */
using System.Collections.Generic;
using ATAS_Indikator.Core.Interfaces;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Guards
{
    public sealed class DeltaDivergenceGuard : ISignalGuard
    {
        private readonly ParameterDefinitions _ui;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<decimal> _deltas;

        private bool _divergenceActive;
        private int _lastBarProcessed = -1;

        public DeltaDivergenceGuard(
            ParameterDefinitions ui,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<decimal> deltas)
        {
            _ui = ui;
            _closes = closes;
            _deltas = deltas;
        }

        public string Name => "Δ-Divergenz-Guard";

        public void Update(int barIndex)
        {
            if (!_ui.DivergenceEnable || !_ui.DivergenceBlockTrades)
            {
                _divergenceActive = false;
                return;
            }

            // A repeated call for the same bar keeps the earlier result, even if that bar's close
            // or delta has changed since.
            if (barIndex == _lastBarProcessed) return;
            _lastBarProcessed = barIndex;

            int window = _ui.DivergenceSensitivity switch
            {
                DivergenceSensitivity.Low => 30,
                DivergenceSensitivity.High => 12,
                _ => 20
            };
            // The window ends at barIndex; for example, window 20 needs barIndex of at least 20
            // and then covers bars 1 through 20.
            if (barIndex < window)
            {
                _divergenceActive = false;
                return;
            }

            var start = barIndex - window + 1;
            var slopePrice = Slope(_closes, start, window);
            var slopeDelta = Slope(_deltas, start, window);

            // Only slopes of opposite sign count as divergence, so a flat slope on either side
            // never sets the flag.
            _divergenceActive =
                (slopePrice > 0 && slopeDelta < 0) ||
                (slopePrice < 0 && slopeDelta > 0);
        }

        public bool IsActive(int barIndex) => _divergenceActive;

        /// <summary>
        /// Least-squares slope against x = 0..len-1; closes 1, 2, 3 give (3·8 − 3·6)/(3·5 − 9) = 1,
        /// and len 1 gives denom 0 and so slope 0.
        /// </summary>
        private static decimal Slope(IReadOnlyList<decimal> series, int start, int len)
        {
            decimal sumX = 0, sumY = 0, sumXY = 0, sumX2 = 0;
            for (var i = 0; i < len; i++)
            {
                var x = i;
                var y = series[start + i];
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumX2 += x * x;
            }

            var n = (decimal)len;
            var denom = n * sumX2 - sumX * sumX;
            return denom == 0 ? 0 : (n * sumXY - sumX * sumY) / denom;
        }
    }
}
