/*
 * Placeholder signal source that keeps no state: Update does nothing and TryGenerate always
 * returns false with a null signal.
 */
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals.Sources
{
    public sealed class TrendSignal : ISignalSource
    {
        public string Name => "Trend";

        public void Update(int barIndex)
        {
        }

        public bool TryGenerate(int barIndex, out SignalDto signal)
        {
            signal = null;
            return false;
        }
    }
}
