// Stand-in of the economic-calendar feed server (not the real server): command line; written from
// NewsService's reader. Usage: NewsFeed <eventsFile> [prefix]; set NEWS_FEED_URL to the prefix.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace NewsFeed
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("Aufruf: NewsFeed <eventsFile> [prefix]   (prefix z. B. http://127.0.0.1:8085/)");
                return 2;
            }
            var prefix = args.Length == 2 ? args[1] : "http://127.0.0.1:8085/";

            NewsFeedServer server;
            int count;
            try
            {
                var events = FeedEvent.Load(args[0]);
                count = events.Count;
                server = new NewsFeedServer(events, prefix);
                server.Start();
            }
            catch (Exception ex) when (ex is FormatException || ex is IOException || ex is HttpListenerException || ex is ArgumentException)
            {
                Console.Error.WriteLine($"Fehler: {ex.Message}");
                return 1;
            }

            // Runs until Ctrl+C (SIGINT) or SIGTERM; standard input is not read, so "&" and "< /dev/null" work.
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { stop.Set(); server.Dispose(); };

            Console.WriteLine($"News-Feed-Stand-in lauscht auf {prefix} ({count} Events)");
            stop.Wait();
            server.Dispose();
            return 0;
        }
    }
}
