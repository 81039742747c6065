/*
 * Blocks signals when a bar's time of day lies within a set number of minutes around the US open
 * and close (09:30, 16:00) or the Euro open and close (08:00, 17:00). The constructor decides
 * once, from the parameters and the instrument symbol, which of these event times to watch.
 * IsActive then compares each bar's time of day against every stored window, and Update does
 * nothing. Bar times are used as given, with no time zone conversion, so the listed clock times
 * only line up when the bar times are in the matching zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATAS.Indicators;
using ATAS_Indikator.Core.Interfaces;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Guards
{
    /// <summary>
    /// Implementiert den Session-Guard zur Blockierung von Signalen um wichtige Session-Events
    /// herum. Konfigurierbare offsets um US und Euro Session-Start/Ende.
    /// </summary>
    public sealed class SessionGuard : ISignalGuard
    {
        private readonly IReadOnlyList<DateTime> _times;
        /// <summary>
        /// Each entry holds an event's clock time and the half-width of its window in minutes; when
        /// no session is enabled, or construction fails, the list stays empty and the guard never
        /// blocks.
        /// </summary>
        private readonly List<(TimeSpan eventTime, int offsetMinutes, string description)> _blockingEvents = new();
        
        public SessionGuard(ParameterDefinitions parameters, IReadOnlyList<DateTime> times, string? instrumentSymbol = null)
        {
            _times = times ?? throw new ArgumentNullException(nameof(times));
            
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));
            
            try
            {
                // Instrumente-Detektion (optional - falls nicht verfügbar)
                bool isUsInstrument = false;
                bool isEuroInstrument = false;
                
                try
                {
                    // Euro is tested first and US only when Euro fails, so at most one of the two
                    // flags ends up true.
                    isEuroInstrument = IsEuroInstrument(instrumentSymbol);
                    isUsInstrument = !isEuroInstrument && IsUsInstrument(instrumentSymbol);
                }
                catch
                {
                    // Falls Instrumente-Detektion fehlschlägt, überspringe Instrument-Filterung
                    isUsInstrument = false;
                    isEuroInstrument = false;
                }
                
                // A Euro symbol holding a US token, such as ES in FESX, counts as Euro only.
                bool shouldAddUsEvents = parameters.GuardSessionUs && ((!isUsInstrument && !isEuroInstrument) || isUsInstrument);
                // A missing or unrecognised symbol gets every enabled session, while a recognised
                // one gets only its own region's session.
                bool shouldAddEuroEvents = parameters.GuardSessionEuro && ((!isUsInstrument && !isEuroInstrument) || isEuroInstrument);
                
                if (shouldAddUsEvents)
                {
                    // A negative offset counts by its magnitude, so -15 and 15 both give a
                    // 30-minute window centred on the event; int.MinValue makes Math.Abs throw,
                    // and the outer catch then empties the list.
                    var offset = Math.Max(0, Math.Abs(parameters.GuardSessionUsOffset));
                    // US Session Start: 09:30 EST/EDT
                    _blockingEvents.Add((new TimeSpan(9, 30, 0), offset, "US Session Start"));
                    // US Session End: 16:00 EST/EDT
                    _blockingEvents.Add((new TimeSpan(16, 0, 0), offset, "US Session End"));
                }
                
                if (shouldAddEuroEvents)
                {
                    var offset = Math.Max(0, Math.Abs(parameters.GuardSessionEuroOffset));
                    // Euro Session Start: 08:00 CET
                    _blockingEvents.Add((new TimeSpan(8, 0, 0), offset, "Euro Session Start"));
                    // Euro Session End: 17:00 CET
                    _blockingEvents.Add((new TimeSpan(17, 0, 0), offset, "Euro Session End"));
                }
            }
            catch (Exception)
            {
                // Events added before the failure are dropped too, so the guard is either fully
                // set up or inactive.
                _blockingEvents.Clear();
            }
        }

        public string Name => "SessionGuard";

        public bool IsActive(int barIndex)
        {
            try
            {
                // Sicherheitsprüfungen
                if (barIndex < 0 || _times == null || barIndex >= _times.Count || _blockingEvents.Count == 0)
                    return false;

                // Only the time of day counts; the date and weekday are ignored, so every day is
                // checked the same way.
                var currentTime = _times[barIndex].TimeOfDay;

                foreach (var (eventTime, offsetMinutes, description) in _blockingEvents)
                {
                    // The first matching window ends the search; the order of the list does not
                    // change the result.
                    if (IsTimeInBlockingWindow(currentTime, eventTime, offsetMinutes))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        public void Update(int barIndex)
        {
            // SessionGuard braucht kein explizites Update, da IsActive() 
            // bereits die volle Logik enthält
        }
        
        /// <summary>
        /// Prüft ob ein Instrument ein US-Instrument ist (ES, NQ, YM, RTY)
        /// </summary>
        private static bool IsUsInstrument(string? instrumentSymbol)
        {
            // Matching is by substring, so any symbol that merely contains one of these letter
            // groups, such as "ES" inside a longer word, counts as US.
            if (string.IsNullOrEmpty(instrumentSymbol)) return false;
            
            var symbol = instrumentSymbol.ToUpperInvariant();
            
            // ES (E-mini S&P 500) Varianten
            if (symbol.Contains("ES") || symbol.Contains("NQ") || 
                symbol.Contains("YM") || symbol.Contains("RTY") ||
                symbol.Contains("MES") || symbol.Contains("MNQ") ||
                symbol.Contains("MYM") || symbol.Contains("M2K"))
                return true;
                
            // Generische US-Index-Symbole
            if (symbol.Contains("@ES") || symbol.Contains("ESU") || symbol.Contains("ESZ") ||
                symbol.Contains("ESH") || symbol.Contains("ESM") || symbol.Contains("NQU") ||
                symbol.Contains("NQZ") || symbol.Contains("NQH") || symbol.Contains("NQM") ||
                symbol.Contains("YMU") || symbol.Contains("YMZ") || symbol.Contains("YMH") ||
                symbol.Contains("YMM"))
                return true;
                
            // US-Aktien/ETFs (SPX, QQQ, etc.)
            if (symbol.Contains("SPY") || symbol.Contains("QQQ") || symbol.Contains("IWM") ||
                symbol.Contains("AAPL") || symbol.Contains("MSFT") || symbol.Contains("GOOGL") ||
                symbol.Contains("TSLA") || symbol.Contains("NVDA"))
                return true;
                
            return false;
        }
        
        /// <summary>
        /// Prüft ob ein Instrument ein Euro-Instrument ist (DAX, STOXX, etc.)
        /// </summary>
        private static bool IsEuroInstrument(string? instrumentSymbol)
        {
            // "EUR" alone is not enough here: it must appear together with one of the listed
            // second currencies, while any symbol containing "EURO" has already matched above.
            if (string.IsNullOrEmpty(instrumentSymbol)) return false;
            
            var symbol = instrumentSymbol.ToUpperInvariant();
            
            // DAX Futures
            if (symbol.Contains("DAX") || symbol.Contains("FDAX") || 
                symbol.Contains("MDAX") || symbol.Contains("EURO") ||
                symbol.Contains("STOXX") || symbol.Contains("FESX") ||
                symbol.Contains("FGBL") || symbol.Contains("FGBM") ||
                symbol.Contains("FGBS"))
                return true;
                
            // EUR-Währungspaare
            if (symbol.Contains("EUR") && (symbol.Contains("USD") || symbol.Contains("GBP") ||
                symbol.Contains("JPY") || symbol.Contains("CHF")))
                return true;
                
            return false;
        }

        private static bool IsTimeInBlockingWindow(TimeSpan currentTime, TimeSpan eventTime, int offsetMinutes)
        {
            // Worked example: event 09:30 with offset 15 gives 09:15 to 09:45, both ends included.
            var windowStart = eventTime.Add(TimeSpan.FromMinutes(-offsetMinutes));
            var windowEnd = eventTime.Add(TimeSpan.FromMinutes(offsetMinutes));
            
            // Nächstes normalisieren, falls ein Midnight-Event
         #pragma warning disable IDE0045 // Convert to conditional expression
            
                if (windowStart < TimeSpan.Zero)
                    windowStart = windowStart.Add(TimeSpan.FromDays(1));
     
            
            // An end past midnight wraps back into the day; event 16:00 with offset 600 gives
            // 06:00 to 02:00, which the else branch treats as crossing midnight. At 720 minutes
            // the ends meet: 16:00 gives 04:00 to 04:00, a single instant.
            if (windowEnd >= TimeSpan.FromDays(1))
                windowEnd = windowEnd.Subtract(TimeSpan.FromDays(1));
            
            #pragma warning restore IDE0045 // Convert to conditional expression
            
            // Handelt Midnight-Crossing korrekt
            if (windowStart <= windowEnd)
            {
                // Normalisierte Zeitfenster: 05:00 - 12:00
                return currentTime >= windowStart && currentTime <= windowEnd;
            }
            else
            {
                // Fenster überkreuzt Mitternacht: 20:00 - 04:00
                return currentTime >= windowStart || currentTime <= windowEnd;
            }
        }
    }
}
