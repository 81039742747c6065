using System.Collections.Generic;
using ATAS_Indikator.Core;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals
{
    /// <summary>
    /// "Delta in Handelsrichtung": with the source's switch on, a long signal needs a positive and
    /// a short signal a negative delta on its bar.
    /// </summary>
    public static class DeltaDirectionValidator
    {
        public static bool ValidateDeltaDirection(string signalName, TradeSide side, int barIndex, IReadOnlyList<decimal> deltas, ParameterDefinitions ui)
        {
            bool enabled = signalName switch
            {
                "Volume" => ui.DeltaHandelsrichtungVolumen,
                "OutsidePoc" => ui.DeltaHandelsrichtungOutsidePoc,
                "Imbalance" => ui.DeltaHandelsrichtungImbalance,
                _ => false
            };
            if (!enabled || barIndex < 0 || barIndex >= deltas.Count) return true;
            return side == TradeSide.Long ? deltas[barIndex] > 0m : deltas[barIndex] < 0m;
        }
    }
}
