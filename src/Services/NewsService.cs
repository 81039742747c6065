/*
 * Downloads calendar events from two weekly XML feeds, maps each event element to a NewsEvent and
 * keeps the result in a lock-guarded in-memory cache. The cache is filled in three ways: by a
 * timer that StartAutoUpdate sets up, by an immediate first run, and on demand by
 * GetUpcomingEventsAsync when the last refresh is 10 minutes old or more. Reads filter the cache
 * by country. GetActiveEventsAsync also keeps only events of chosen impact whose blocking window
 * contains a given moment. Failed or empty fetches never clear the cache, and callers get an empty
 * list until the first fetch succeeds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ATAS_Indikator.Services
{
    /// <summary>
    /// Vereinfachte News-Event-Definition
    /// </summary>
    public class NewsEvent
    {
        /// <summary>
        /// Every string property defaults to empty rather than null, and the mapper fills missing
        /// optional feed elements with empty strings too.
        /// </summary>
        public string Id { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Currency { get; set; } = string.Empty;
        public string Country { get; set; } = string.Empty;
        /// <summary>
        /// Set from the feed's impact text by MapForexFactoryImpact; GetDescription uses its
        /// numeric value as a star count.
        /// </summary>
        public NewsImpact Impact { get; set; }
        /// <summary>
        /// Taken from the feed text as DateTime.TryParse reads it; IsActiveAt compares it directly
        /// with the caller's time, and DateTime comparison ignores Kind, so both must be on the
        /// same clock.
        /// </summary>
        public DateTime ReleaseTime { get; set; }
        public string Forecast { get; set; } = string.Empty;
        public string Previous { get; set; } = string.Empty;
        public string Actual { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;

        /// <summary>
        /// The window is inclusive at both ends: release 14:30 with pre 5 and post 10 covers 14:25
        /// to 14:40, and 14:40 itself still counts. Negative minutes shrink the window, and an
        /// inverted one matches no time.
        /// </summary>
        public bool IsActiveAt(DateTime currentTime, int preBlockMinutes, int postBlockMinutes)
        {
            var preBlockStart = ReleaseTime.AddMinutes(-preBlockMinutes);
            var postBlockEnd = ReleaseTime.AddMinutes(postBlockMinutes);
            return currentTime >= preBlockStart && currentTime <= postBlockEnd;
        }

        public string GetDescription()
        {
            // One '*' per unit of the enum's numeric value; a value of 0 gives an empty prefix.
            var impactStars = new string('*', (int)Impact);
            // Shows only the clock time, not the date, so events on different days can read alike.
            return $"{impactStars} {Title} ({Country}) - {ReleaseTime:HH:mm}";
        }
    }

    /// <summary>
    /// Service für Kalender-Events mit ForexFactory XML-Feed
    /// </summary>
    public class NewsService : IDisposable
    {
        /// <summary>
        /// One client for the service's whole lifetime, set up in the constructor and released in
        /// Dispose.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly string _apiKey;
        /// <summary>
        /// May be null; every log call goes through ?.Invoke, so without a logger the service is
        /// silent.
        /// </summary>
        private readonly Action<string> _logger;
        /// <summary>
        /// Null until StartAutoUpdate; replaced on each start and disposed by StopAutoUpdate and
        /// Dispose.
        /// </summary>
        private Timer _updateTimer;

        /// <summary>
        /// Guarded by _cacheLock. The list is only ever replaced by a new one, never changed in
        /// place, so a reference read under the lock stays the same after the lock is released.
        /// </summary>
        private List<NewsEvent> _cachedEvents = new List<NewsEvent>();
        /// <summary>
        /// UTC stamp of the last refresh; MinValue means none yet, which makes the 10-minute
        /// freshness test fail.
        /// </summary>
        private DateTime _lastUpdate = DateTime.MinValue;
        private readonly object _cacheLock = new object();
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Initialisiert den NewsService
        /// </summary>
        /// <param name="apiKey">API Key</param>
        /// <param name="logger">Logger-Funktion</param>
        public NewsService(string apiKey, Action<string> logger = null)
        {
            // A null key throws; the client then gets a 30-second per-request timeout and a fixed
            // User-Agent header.
            _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
            _httpClient = new HttpClient();
            _httpClient.Timeout = TimeSpan.FromSeconds(30);
            _httpClient.DefaultRequestHeaders.Add("User-Agent", "ATAS-Trading-Bot/1.0");
            _logger = logger;
        }

        /// <summary>
        /// Startet automatische Update-Task im Intervall
        /// </summary>
        public void StartAutoUpdate(int intervalMinutes)
        {
            // Intervals below 6 minutes are raised to 6: 2 becomes 6, while 15 stays 15.
            var interval = TimeSpan.FromMinutes(Math.Max(intervalMinutes, 6));
            
            // Disposing any earlier timer first means repeated calls replace the schedule instead
            // of stacking timers.
            _updateTimer?.Dispose();
            // The first tick comes one interval after the start, hence the separate immediate run
            // below. The async lambda is void-returning for the timer, so UpdateNewsCache catching
            // its own exceptions keeps failures off the timer thread.
            _updateTimer = new Timer(async _ =>
            {
                await UpdateNewsCache();
            }, null, interval, interval);
            
            // Erst-Update sofort
            Task.Run(async () => await UpdateNewsCache());
        }

        /// <summary>
        /// Stoppt automatische Updates
        /// </summary>
        public void StopAutoUpdate()
        {
            // Leaves the reference set; a later StartAutoUpdate disposes it again before creating
            // a new timer.
            _updateTimer?.Dispose();
        }

        /// <summary>
        /// True wenn der Cache bereits News enthält.
        /// </summary>
        public bool IsCacheReady
        {
            get
            {
                // Read under the lock because refreshes swap the list from thread-pool threads.
                lock (_cacheLock)
                {
                    return _cachedEvents.Any();
                }
            }
        }

        /// <summary>
        /// Holt nächste News-Events (mit Cache)
        /// </summary>
        public async Task<List<NewsEvent>> GetUpcomingEventsAsync(string[] monitoredCountries, int daysAhead = 3)
        {
            try
            {
                // Each call made while the cache is empty starts another fetch, so calls before
                // the first one finishes can start several fetches at once.
                if (!IsCacheReady)
                {
                    // Cache noch leer: Fetch im Hintergrund anstoßen und vorerst eine leere Liste liefern
                    _ = Task.Run(async () => await UpdateNewsCache());
                    return new List<NewsEvent>();
                }

                // Cache prüfen
                if (_lastUpdate > DateTime.UtcNow.AddMinutes(-10))
                {
                    // Fresh means refreshed less than 10 minutes ago. With a stamp of 09:55 UTC, a
                    // call at 10:04 uses the cache and one at 10:05 fetches.
                    lock (_cacheLock)
                    {
                        return FilterEventsByCountry(_cachedEvents, monitoredCountries);
                    }
                }

                // Cache aktualisieren
                var events = await FetchEventsFromApi(daysAhead);
                
                // An empty result (HTTP error, server limit) keeps the cached events, as in
                // UpdateNewsCache; the next fetch still waits 10 minutes.
                lock (_cacheLock)
                {
                    if (events.Count > 0) _cachedEvents = events;
                    else events = _cachedEvents;
                    _lastUpdate = DateTime.UtcNow;
                }

                // With no countries given, FilterEventsByCountry returns this same list, which may
                // be the cache itself, so callers must not modify the result.
                return FilterEventsByCountry(events, monitoredCountries);
            }
            catch (Exception ex)
            {
                // Any failure falls back to whatever the cache holds, possibly an empty list; the
                // error only reaches the logger.
                _logger?.Invoke($"[NEWS-SERVICE] GetUpcomingEventsAsync Error: {ex.Message}");
                lock (_cacheLock)
                {
                    return FilterEventsByCountry(_cachedEvents, monitoredCountries);
                }
            }
        }

        /// <summary>
        /// Holt aktive Events zum gegebenen Zeitpunkt
        /// </summary>
        public async Task<List<NewsEvent>> GetActiveEventsAsync(DateTime currentTime, string[] monitoredCountries, 
            NewsImpact[] activeImpacts, int preBlockMinutes, int postBlockMinutes)
        {
            // Until the first fetch completes this list is empty, so no event counts as active.
            var allEvents = await GetUpcomingEventsAsync(monitoredCountries, 3);
            
            // Keeps events whose impact is listed and whose window contains currentTime, earliest
            // first. An empty activeImpacts matches nothing, and a null one throws as soon as
            // there is an event to test.
            return allEvents
                .Where(e => activeImpacts.Contains(e.Impact))
                .Where(e => e.IsActiveAt(currentTime, preBlockMinutes, postBlockMinutes))
                .OrderBy(e => e.ReleaseTime)
                .ToList();
        }

        /// <summary>
        /// Aktualisiert Cache im Hintergrund
        /// </summary>
        private async Task UpdateNewsCache()
        {
            try
            {
                var events = await FetchEventsFromApi(7);
                
                // Leeres Ergebnis (HTTP-Fehler, Server-Limit, Netzfehler) darf den vorhandenen
                // Cache nicht mit einer leeren Menge ersetzen.
                lock (_cacheLock)
                {
                    // Only a non-empty result replaces the list and moves _lastUpdate. Unlike the
                    // inline fetch in GetUpcomingEventsAsync, an empty result leaves the stamp
                    // alone, so the freshness check keeps failing.
                    if (events.Count > 0)
                    {
                            _cachedEvents = events;
                            _lastUpdate = DateTime.UtcNow;
                    }
                }
                if (events.Count == 0)
                {
                    _logger?.Invoke($"[NEWS-SERVICE] Cache-Update übersprungen – 0 Events (Server-Limit/Fehler). Alter Cache bleibt erhalten.");
                }
                else
                {
                    _logger?.Invoke($"[NEWS-SERVICE] Cache aktualisiert: {events.Count} Events");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed because this runs from the timer and from
                // fire-and-forget tasks that nothing awaits.
                _logger?.Invoke($"[NEWS-SERVICE] Cache-Update-Fehler: {ex.Message}");
            }
        }

        /// <summary>
        /// ForexFactory XML-Feed abrufen
        /// Lädt this_week und next_week und fügt sie zusammen
        /// </summary>
        private async Task<List<NewsEvent>> FetchEventsFromApi(int daysAhead)
        {
            // Each feed is fetched separately; a failure on one is logged and skipped, so the
            // result may hold only one week or be empty.
            // NEWS_FEED_URL, where set, replaces the feed's base address (e.g. a stand-in on this
            // machine).
            var baseUrl = (Environment.GetEnvironmentVariable("NEWS_FEED_URL") ?? "https://nfs.faireconomy.media").TrimEnd('/');
            // Fetched this week first, then next week, so the combined list is in that order and
            // is not sorted by release time.
            var urls = new[]
            {
                $"{baseUrl}/ff_calendar_thisweek.xml",
                $"{baseUrl}/ff_calendar_nextweek.xml"
            };

            var allEvents = new List<NewsEvent>();

            foreach (var url in urls)
            {
                try
                {
                    _logger?.Invoke($"[NEWS-SERVICE] HTTP GET {url}");
                    // Requests run one after another; each is bounded by the 30-second client
                    // timeout, and a timeout lands in the catch below.
                    var response = await _httpClient.GetAsync(url);

                    if (!response.IsSuccessStatusCode)
                    {
                        _logger?.Invoke($"[NEWS-SERVICE] HTTP Status {response.StatusCode} für {url}");
                        continue;
                    }

                    var xmlContent = await response.Content.ReadAsStringAsync();
                    // XDocument.Parse throws on malformed XML; the catch then drops only this
                    // feed.
                    var doc = XDocument.Parse(xmlContent);

                    // Every element named event, at any depth, is mapped; those that fail mapping
                    // come back null and are dropped.
                    allEvents.AddRange(doc.Descendants("event")
                        .Select(e => MapForexFactoryEvent(e))
                        .Where(e => e != null));
                }
                catch (Exception ex)
                {
                    _logger?.Invoke($"[NEWS-SERVICE] Fehler beim Laden von {url}: {ex.Message}");
                }
            }

            // An empty list means both feeds failed or held no usable events; both callers treat
            // that as keeping the old cache.
            return allEvents;
        }

        /// <summary>
        /// Mappt ForexFactory XML-Event zu NewsEvent
        /// </summary>
        private NewsEvent MapForexFactoryEvent(XElement element)
        {
            try
            {
                // A missing element yields null and an empty one yields empty text; the check
                // below treats both as missing.
                var title = element.Element("title")?.Value;
                var country = element.Element("country")?.Value;
                var currency = element.Element("currency")?.Value;
                var impact = element.Element("impact")?.Value;
                var date = element.Element("date")?.Value;
                var time = element.Element("time")?.Value;

                // Title, country, date and time are required. Currency, impact, category and the
                // value fields are optional and become empty strings.
                if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(country) || string.IsNullOrEmpty(date)
                    || string.IsNullOrEmpty(time))
                {
                    return null;
                }

                // Datum und Zeit parsen
                if (!DateTime.TryParse($"{date} {time}", 
                    CultureInfo.InvariantCulture, 
                    DateTimeStyles.None, 
                    out var releaseTime))
                {
                    // Date and time are joined with a space and parsed with invariant culture;
                    // text that does not parse as a date and time drops the event.
                    return null;
                }

                // Each mapping draws a new Guid, so the same event gets a different Id after every
                // refresh and Ids cannot match events across fetches.
                return new NewsEvent
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = title.Trim(),
                    Country = country.Trim(),
                    Currency = currency?.Trim() ?? string.Empty,
                    Impact = MapForexFactoryImpact(impact ?? string.Empty),
                    ReleaseTime = releaseTime,
                    Category = element.Element("category")?.Value?.Trim() ?? string.Empty,
                    Forecast = element.Element("forecast")?.Value?.Trim() ?? string.Empty,
                    Previous = element.Element("previous")?.Value?.Trim() ?? string.Empty,
                    Actual = element.Element("actual")?.Value?.Trim() ?? string.Empty
                };
            }
            catch
            {
                // Any exception while mapping drops just this event rather than the whole feed.
                return null;
            }
        }

        /// <summary>
        /// Mappt Forex-Factory Impact zu NewsImpact
        /// </summary>
        private NewsImpact MapForexFactoryImpact(string impactText)
        {
            // Matching is by substring after trimming and upper-casing, and High is tested first.
            // 'High' gives High, 'Medium' gives Medium, and anything else, including an empty
            // string, gives Low.
            var upper = impactText.Trim().ToUpperInvariant();
            
            // ForexFactory verwendet "HIGH", "MEDIUM", "LOW"
            if (upper.Contains("HIGH") || upper.Contains("3")) return NewsImpact.High;
            // Text containing both '3' and '2' has already returned High above.
            if (upper.Contains("MEDIUM") || upper.Contains("2")) return NewsImpact.Medium;
            return NewsImpact.Low;
        }

        /// <summary>
        /// Filtert Events nach überwachten Ländern
        /// </summary>
        private List<NewsEvent> FilterEventsByCountry(List<NewsEvent> events, string[] monitoredCountries)
        {
            // A null or empty filter returns the input list itself, not a copy.
            if (monitoredCountries == null || monitoredCountries.Length == 0)
            {
                return events;
            }

            // Otherwise keeps, in a new list, events whose Country equals an entry ignoring case.
            // The match must be exact: 'usd' matches 'USD' but 'US' does not.
            return events
                .Where(e => monitoredCountries.Any(c => 
                    string.Equals(e.Country, c, StringComparison.OrdinalIgnoreCase)))
                .ToList();
        }

        /// <summary>
        /// Holt formatierte Zusammenfassung für Logging
        /// </summary>
        public async Task<string> GetUpcomingEventsSummaryAsync(string[] monitoredCountries, int maxEvents = 5)
        {
            try
            {
                // Uses cache order, which is feed order with this week first; events are neither
                // sorted nor cleared of past ones, so "next" means first in the list.
                var events = await GetUpcomingEventsAsync(monitoredCountries, 3);
                // A maxEvents of 0 or less takes nothing, which produces the no-events text.
                var nextEvents = events.Take(maxEvents).ToList();
                
                if (!nextEvents.Any())
                    return "Keine anstehenden News-Events";

                var summary = new System.Text.StringBuilder();
                summary.AppendLine($"Nächste {nextEvents.Count} News-Events:");
                
                foreach (var evt in nextEvents)
                {
                    summary.AppendLine($"  {evt.GetDescription()}");
                }

                return summary.ToString();
            }
            catch (Exception ex)
            {
                // Errors come back as the returned text instead of an exception, so logging
                // callers always get a string.
                return $"Fehler beim Abrufen der News-Zusammenfassung: {ex.Message}";
            }
        }

        public void Dispose()
        {
            // Later calls return at once, so the timer and client are disposed only once.
            if (_disposed) return;
            _disposed = true;
            _updateTimer?.Dispose();
            _httpClient?.Dispose();
        }
    }
}
