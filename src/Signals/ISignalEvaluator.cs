/*
 * Two signal contracts: an evaluator that tries a bar and can be reset, and a named source with
 * separate per-bar Update and TryGenerate calls producing a SignalDto.
 */
using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.Signals
{
    public interface ISignalEvaluator
    {
        bool TryEvaluate(int barIndex, out SignalDto signal);
        void Reset();
    }

    public interface ISignalSource
    {
        string Name { get; }
        void Update(int barIndex);
        bool TryGenerate(int barIndex, out SignalDto signal);
    }
}
