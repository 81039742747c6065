// Stand-in of the economic-calendar feed server (not the real server): serves this week's and next
// week's events as XML; written from the reader in NewsService (FetchEventsFromApi, MapForexFactoryEvent).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace NewsFeed
{
    public sealed class FeedEvent
    {
        public DateTime Time { get; set; }
        public string Country { get; set; }
        public string Impact { get; set; }
        public string Title { get; set; }

        private static readonly string[] Impacts = { "High", "Medium", "Low" };

        /// <summary>Reads lines "yyyy-MM-dd HH:mm;Country;Impact;Title"; blank lines and "#" lines are skipped.</summary>
        public static List<FeedEvent> Load(string path)
        {
            var events = new List<FeedEvent>();
            var lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;

                // At most four parts, so the title may itself contain ';'.
                var parts = line.Split(';', 4);
                var impact = parts.Length == 4 ? Impacts.FirstOrDefault(x => x.Equals(parts[2].Trim(), StringComparison.OrdinalIgnoreCase)) : null;
                if (parts.Length != 4 || impact == null || parts[1].Trim().Length == 0 || parts[3].Trim().Length == 0
                    || !DateTime.TryParseExact(parts[0].Trim(), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                {
                    throw new FormatException($"{path}, Zeile {i + 1}: erwartet 'yyyy-MM-dd HH:mm;Country;High|Medium|Low;Title', gefunden '{lines[i]}'");
                }
                events.Add(new FeedEvent { Time = time, Country = parts[1].Trim(), Impact = impact, Title = parts[3].Trim() });
            }
            return events;
        }
    }

    public sealed class NewsFeedServer : IDisposable
    {
        private readonly List<FeedEvent> _events;
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;
        private volatile bool _stopped;
        private int _disposed;

        public NewsFeedServer(IEnumerable<FeedEvent> events, string prefix)
        {
            _events = events.ToList();
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "NewsFeed" };
            _thread.Start();
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
            _stopped = true;
            _listener.Close();
            if (_thread != null && _thread != Thread.CurrentThread) _thread.Join(2000);
        }

        private void Loop()
        {
            while (!_stopped)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) when (_stopped) { return; }
                catch (HttpListenerException) { continue; }

                try { Answer(context); }
                catch (ObjectDisposedException) { } // HttpListener already answered it (e.g. 411 for a POST without length)
                catch (Exception ex) { Console.Error.WriteLine($"Anfrage fehlgeschlagen: {ex.Message}"); }
                finally { try { context.Response.Close(); } catch (Exception) { } }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            // Weeks run Monday 00:00 to Sunday 23:59 by the local date.
            var today = DateTime.Today;
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            var path = context.Request.Url.AbsolutePath;
            var response = context.Response;

            DateTime from;
            if (context.Request.HttpMethod == "GET" && path == "/ff_calendar_thisweek.xml") from = monday;
            else if (context.Request.HttpMethod == "GET" && path == "/ff_calendar_nextweek.xml") from = monday.AddDays(7);
            else { response.StatusCode = 404; return; }

            var root = new XElement("weeklyevents",
                _events.Where(e => e.Time >= from && e.Time < from.AddDays(7)).OrderBy(e => e.Time).Select(e =>
                    new XElement("event",
                        new XElement("title", e.Title),
                        new XElement("country", e.Country),
                        // Read back with DateTime.TryParse($"{date} {time}", InvariantCulture).
                        new XElement("date", e.Time.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture)),
                        new XElement("time", e.Time.ToString("h:mmtt", CultureInfo.InvariantCulture).ToLowerInvariant()),
                        new XElement("impact", e.Impact))));

            var buffer = new MemoryStream();
            using (var writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(writer);

            response.StatusCode = 200;
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
        }
    }
}
