// ==========================================
// CrossMarketBus  (Sender meldet Signale, Empfänger zählt sein Fenster, alle lesen)
// ==========================================
using System;
using System.Threading;

namespace ATAS_Indikator.CrossMarket;
/// <summary>
/// Shared CrossMarket state for all indicator instances in the process. Writers take the lock;
/// apart from GetOpen, the property getters read without it.
/// </summary>
internal static class CrossMarketBus
{
    static readonly object _lock = new();
    public static DateTime LastSignalUtc { get; private set; } = DateTime.MinValue;
    
    // Cross-market signal data
    public static bool CurrentOpen { get; private set; } = false;
    public static int LastSignalBar { get; private set; } = -1;
    public static int RemainingBars { get; private set; } = 0;

    /// <summary>Wird vom Sender aufgerufen, wenn ein echtes Signal-Bar erkannt wird (timestamp und bar-index).</summary>
    public static void NotifySignal(DateTime utcTimestamp, int barIndex)
    {
        lock (_lock)
        {
            LastSignalUtc = utcTimestamp;
            LastSignalBar = barIndex;
            CurrentOpen = true; // sofort open markieren, damit Receiver sofort starten kann
            // A new signal resets RemainingBars to 0 until SetRemainingBars is called again.
            RemainingBars = 0;
        }
    }
    
    // Backward compatibility
    public static void NotifySignal(DateTime utcTimestamp)
    {
        // Bar index -1 marks a signal with no known bar.
        NotifySignal(utcTimestamp, -1);
    }

    /// <summary>Hart gespeicherter Live-Status für sofortigen Zugriff durch Receiver</summary>
    public static void SetOpen(bool open)
    {
        lock (_lock)
        {
            CurrentOpen = open;
        }
    }

    /// <summary>Stellt die noch verbleibenden Kerzen innerhalb des Zeitfensters ein</summary>
    public static void SetRemainingBars(int bars)
    {
        lock (_lock)
        {
            // Negative values are ignored and the last value stays.
            if (bars >= 0) RemainingBars = bars;
        }
    }

    /// <summary>Thread-safe liest den aktuellen open-Status</summary>
    public static bool GetOpen()
    {
        lock (_lock)
        {
            return CurrentOpen;
        }
    }
}
