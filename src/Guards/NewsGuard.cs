using System;
using System.Collections.Generic;
using System.Linq;
using ATAS.Indicators;
using ATAS_Indikator.Core.Interfaces;
using ATAS_Indikator.Services;
using Utils.Common.Logging;


namespace ATAS_Indikator.Guards
{
    /// <summary>
    /// News-Guard für Economic Events Integration.
    /// Unterdrückt Signale um wichtige News-Events herum basierend auf konfigurierbaren Parametern.
    /// Unterstützt Mehrländer-Überwachung.
    /// </summary>
    public sealed class NewsGuard : ISignalGuard
    {
        private readonly IReadOnlyList<DateTime> _times;
        /// <summary>
        /// Optional; without a service the guard never blocks.
        /// </summary>
        private readonly NewsService? _newsService;
        private readonly NewsGuardParameters _parameters;
        private readonly Indicator? _indicator; // Für Debug-Logging

        // Cache für bereits abgerufene News-Events
        private List<NewsEvent> _lastActiveEvents = new();
        /// <summary>
        /// MinValue forces a full lookup on the first call.
        /// </summary>
        private DateTime _lastCheck = DateTime.MinValue;

        public NewsGuard(
            NewsGuardParameters parameters,
            IReadOnlyList<DateTime> times,
            NewsService? newsService = null,
            Indicator? indicator = null,
            bool debugLogging = false)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            _times = times ?? throw new ArgumentNullException(nameof(times));
            _newsService = newsService;
            _indicator = indicator;
            _debugLogging = debugLogging;
        }

        public string Name => "NewsGuard";

        private readonly bool _debugLogging;

        public bool IsActive(int barIndex)
        {
            try
            {
                // 1. NewsGuard muss aktiviert sein
                if (!_parameters.Enabled || _newsService == null || 
                    barIndex < 0 || barIndex >= _times.Count)
                {
                    return false;
                }

                var currentTime = _times[barIndex];
                
                // 2. Performance-Optimierung: Nur alle 30 Sekunden neue Prüfung
                if (Math.Abs((currentTime - _lastCheck).TotalSeconds) < 30)
                {
                    // Verwende Cache-Ergebnis
                    var cachedResult = _lastActiveEvents.FirstOrDefault(e => 
                        e.IsActiveAt(currentTime, _parameters.PreBlockMinutes, _parameters.PostBlockMinutes));
                    
                    if (cachedResult != null)
                    {
                        if (_debugLogging && _indicator != null) LoggerHelper.LogInfo(_indicator, $"[NEWS-GUARD] Cache-Hit: {cachedResult.GetDescription()}");
                        return true;
                    }
                    // The cache is reused only while the bar time lies within 30 s of the last
                    // check, before or after it; an earlier bar further back gets a fresh lookup.
                    return false;
                }

                // 3. Neue News-Events abrufen
                var activeEvents = GetActiveNewsEventsSync(currentTime);
                // Time and results are stored even when the lookup fails and returns empty, so a
                // failure suppresses blocking for up to 30 s.
                _lastActiveEvents = activeEvents;
                _lastCheck = currentTime;

                // Debug-Logging für Signal-Blockaden
                if (activeEvents.Any())
                {
                    var blockingEvent = activeEvents.First();
                    if (_debugLogging && _indicator != null) LoggerHelper.LogInfo(_indicator, $"[NEWS-GUARD] {activeEvents.Count} aktive Events gefunden. Erster: {blockingEvent.GetDescription()}");
                    return true;
                }
                else
                {
                    if (_debugLogging && _indicator != null) LoggerHelper.LogInfo(_indicator, $"[NEWS-GUARD] Keine aktiven Events im aktuellen Zeitfenster. Cache-Events: {_lastActiveEvents.Count}");
                }

                return false;
            }
            catch (Exception ex)
            {
                // Errors never block signals.
                if (_indicator != null) LoggerHelper.LogError(_indicator, $"[NEWS-GUARD] FEHLER: {ex.Message}", ex);
                // Bei Fehlern: nicht blockieren
                return false;
            }
        }

        public void Update(int barIndex)
        {
            // NewsGuard braucht kein explizites Update, da IsActive() 
            // bereits die volle Logik enthält. Das Caching wird intern verwaltet.
        }

        /// <summary>
        /// Synchroner Abruf aktiver Events für IsActive() - liefert eine leere Liste, solange der Cache nicht bereit ist
        /// </summary>
        private List<NewsEvent> GetActiveNewsEventsSync(DateTime currentTime)
        {
            try
            {
                // Null falls back to "US"; entries are trimmed and upper-cased, and blanks
                // dropped, so " us, ,de" becomes US and DE.
                var countries = (_parameters.MonitoredCountries ?? "US")
                    .Split(',')
                    .Select(c => c.Trim().ToUpper())
                    .Where(c => !string.IsNullOrEmpty(c))
                    .ToArray();

                var impactLevels = GetActiveImpactLevels();

                // Solange der Cache nicht bereit ist, sofort leere Liste zurückgeben
                if (!_newsService!.IsCacheReady)
                {
                    return new List<NewsEvent>();
                }

                // Cache ist bereit - Events synchron abrufen
                var task = _newsService.GetActiveEventsAsync(currentTime, countries, impactLevels, 
                    _parameters.PreBlockMinutes, _parameters.PostBlockMinutes);
                // Waits synchronously on the task; this call blocks the calling thread until the
                // events arrive.
                return task.GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                if (_indicator != null) LoggerHelper.LogError(_indicator, $"[NEWS-GUARD] GetActiveNewsEventsSync Error: {ex.Message}", ex);
                // Bei Fehlern: Keine Blockierung annehmen
                return new List<NewsEvent>();
            }
        }

        /// <summary>
        /// Ermittelt aktive Impact-Level basierend auf Konfiguration
        /// </summary>
        private NewsImpact[] GetActiveImpactLevels()
        {
            var activeLevels = new List<NewsImpact>();

            if (_parameters.HighImpactNewsBlock)
                activeLevels.Add(NewsImpact.High);
            if (_parameters.MediumImpactNewsBlock)
                activeLevels.Add(NewsImpact.Medium);
            if (_parameters.LowImpactNewsBlock)
                activeLevels.Add(NewsImpact.Low);

            // An empty array results when all impact flags are off.
            return activeLevels.ToArray();
        }
    }

    /// <summary>
    /// Parameter für NewsGuard-Konfiguration
    /// </summary>
    public class NewsGuardParameters
    {
        /// <summary>
        /// NewsGuard aktiviert/deaktiviert
        /// </summary>
        public bool Enabled { get; set; } = false;

        /// <summary>
        /// High-Impact News blockieren
        /// </summary>
        public bool HighImpactNewsBlock { get; set; } = true;

        /// <summary>
        /// Medium-Impact News blockieren
        /// </summary>
        public bool MediumImpactNewsBlock { get; set; } = false;

        /// <summary>
        /// Low-Impact News blockieren
        /// </summary>
        public bool LowImpactNewsBlock { get; set; } = false;

        /// <summary>
        /// Minuten vor dem Event blockieren
        /// </summary>
        public int PreBlockMinutes { get; set; } = 5;

        /// <summary>
        /// Minuten nach dem Event blockieren
        /// </summary>
        public int PostBlockMinutes { get; set; } = 10;

        /// <summary>
        /// Zu überwachende Länder (comma-separated, z.B. "US,EU,GB,DE")
        /// </summary>
        public string MonitoredCountries { get; set; } = "US";

        /// <summary>
        /// API-Key (optional)
        /// </summary>
        public string ApiKey { get; set; } = string.Empty;

        /// <summary>
        /// Update-Intervall in Minuten
        /// </summary>
        public int UpdateIntervalMinutes { get; set; } = 60;
    }
}
