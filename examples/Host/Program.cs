// Example host: does the charting platform's part for the indicator and no more. It reads candles
// from a CSV file, sets the settings given as Path=Value, feeds the bars one by one, sends the last
// close as a price update, renders once and prints what the indicator produced.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using ATAS.Indicators;
using ATAS.Indicators.Drawing;
using ATAS_Indikator;
using ATAS_Indikator.UI;
using OFT.Rendering.Context;

namespace Host
{
    public static class Program
    {
        private const string Usage =
            "Aufruf: Host <kerzen.csv> [Pfad=Wert ...] [--tick=0.25] [--symbol=ES] [--zone=Preis1:Preis2:#AARRGGBB ...]\n" +
            "        [+ <kerzen2.csv> [Pfad=Wert ...] ...]   (ein '+' startet eine zweite Instanz im selben Prozess)";

        public static int Main(string[] args)
        {
            if (args.Length == 0) { Console.WriteLine(Usage); return 1; }
            var instances = new List<(string Csv, SignalEngineIndicator Indicator, List<Candle> Candles)>();
            try
            {
                // Each group from Split becomes its own indicator: part[0] is the CSV path and the
                // remaining entries are settings. Settings are applied before the file is read. An
                // empty group, such as the one a leading '+' produces, fails on part[0], and the
                // catch below reports it.
                foreach (var part in Split(args))
                {
                    var indicator = new SignalEngineIndicator();
                    // Settings are applied in command-line order, so when two arguments set the
                    // same path, the later one wins.
                    foreach (var arg in part.Skip(1)) Apply(indicator, arg);
                    instances.Add((part[0], indicator, ReadCandles(part[0])));
                }
            }
            // A wrong setting or a missing file ends with its message and the usage, not a stack trace.
            catch (Exception e) { Console.WriteLine(e.GetBaseException().Message + "\n" + Usage); return 1; }

            // Bars of all instances are fed in time order, as they would arrive live.
            var feed = instances.SelectMany((inst, i) => inst.Candles.Select(c => (Index: i, Candle: c)))
                                .OrderBy(x => x.Candle.Time).ThenBy(x => x.Index);
            // OrderBy is a stable sort and ThenBy breaks ties by instance number. For two
            // instances with a bar at the same time, instance 0 gets its bar before instance 1.
            foreach (var (index, candle) in feed) instances[index].Indicator.AddCandle(candle);

            for (int i = 0; i < instances.Count; i++)
            {
                var (csv, indicator, candles) = instances[i];
                // An empty CSV skips the price update, because candles[^1] would throw on an empty
                // list.
                if (candles.Count > 0) indicator.UpdateLastPrice(candles[^1].Close);
                // Each instance renders into a fresh context, so the drawing calls printed for it
                // are only its own.
                var context = new RenderContext();
                indicator.Render(context);
                Print(i + 1, csv, indicator, context);
                indicator.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Arguments are cut at each lone "+". For "a.csv X=1 + b.csv" this yields ["a.csv","X=1"]
        /// and then ["b.csv"]. A trailing "+" yields a final empty group.
        /// </summary>
        private static IEnumerable<List<string>> Split(string[] args)
        {
            var part = new List<string>();
            foreach (var arg in args)
            {
                if (arg == "+") { yield return part; part = new List<string>(); }
                else part.Add(arg);
            }
            yield return part;
        }

        /// <summary>
        /// CSV: one row per price level (time, open, high, low, close, price, bid volume, ask
        /// volume); rows of one time form a candle whose volume and delta are summed from them.
        /// </summary>
        public static List<Candle> ReadCandles(string path)
        {
            var candles = new List<Candle>();
            // The first line is a header and is skipped, and so are blank lines.
            foreach (var line in File.ReadLines(path).Skip(1).Where(l => l.Trim().Length > 0))
            {
                var f = line.Split(',');
                var time = DateTime.Parse(f[0], CultureInfo.InvariantCulture);
                decimal D(int i) => decimal.Parse(f[i], CultureInfo.InvariantCulture);
                // A row starts a new candle only when its time differs from the previous row's. A
                // time that reappears after another time therefore starts a second candle. Open,
                // high, low and close come from the first row of each candle.
                if (candles.Count == 0 || candles[^1].Time != time)
                    candles.Add(new Candle { Time = time, Open = D(1), High = D(2), Low = D(3), Close = D(4) });
                var candle = candles[^1];
                var level = new PriceLevel { Price = D(5), Bid = D(6), Ask = D(7) };
                candle.Levels.Add(level);
                // For a level with bid 3 and ask 5, the volume grows by 8 and the delta by +2.
                candle.Volume += level.Bid + level.Ask;
                candle.Delta += level.Ask - level.Bid;
            }
            return candles;
        }

        /// <summary>
        /// Sets one setting. A path is looked up on the indicator's settings first, then on its
        /// ParameterDefinitions ("Parameters").
        /// </summary>
        public static void Apply(SignalEngineIndicator indicator, string arg)
        {
            // Only the first '=' splits the argument, so a value may itself contain '='. An
            // argument with no '=' gets an empty value.
            var (key, value) = (arg.Split('=', 2)[0], arg.Split('=', 2).ElementAtOrDefault(1) ?? "");
            switch (key)
            {
                case "--tick": indicator.TickSize = decimal.Parse(value, CultureInfo.InvariantCulture); return;
                case "--symbol": indicator.Instrument = value; return;
                case "--zone":
                    var z = value.Split(':');
                    // "--zone=4500:4510:#80FF0000" gives a channel from 4500 to 4510. The hex
                    // value becomes the ARGB int, so its top byte is the alpha, and a six-digit
                    // colour has alpha 0.
                    indicator.ChartInfo.DrawingObjectsListInfo.HorizontalChannels.Add(new HorizontalChannel
                    {
                        FirstPrice = decimal.Parse(z[0], CultureInfo.InvariantCulture),
                        SecondPrice = decimal.Parse(z[1], CultureInfo.InvariantCulture),
                        Background = System.Drawing.Color.FromArgb(int.Parse(z[2].TrimStart('#'), NumberStyles.HexNumber))
                    });
                    return;
            }
            var names = key.Split('.');
            // The first path segment picks the root: the indicator if it has a property of that
            // name, otherwise Parameters. In "Kanal1.Period=20", Kanal1 is read from the indicator
            // and then Period is set on it.
            object target = indicator.GetType().GetProperty(names[0]) != null ? indicator : indicator.Parameters;
            for (int i = 0; i < names.Length - 1; i++)
                target = Property(target, names[i]).GetValue(target);
            var property = Property(target, names[^1]);
            property.SetValue(target, Convert(value, property.PropertyType));
        }

        private static System.Reflection.PropertyInfo Property(object target, string name)
            => target.GetType().GetProperty(name) ?? throw new ArgumentException($"Unbekannte Einstellung: {name}");

        private static object Convert(string value, Type type)
        {
            // Enum names are matched case-insensitively.
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(System.Drawing.Color)) return System.Drawing.Color.FromArgb(int.Parse(value.TrimStart('#'), NumberStyles.HexNumber));
            // The WPF converter accepts colour names as well as "#AARRGGBB" strings.
            if (type == typeof(System.Windows.Media.Color)) return System.Windows.Media.ColorConverter.ConvertFromString(value);
            // Time windows: "10:00-11:00,22:00-02:00".
            if (type == typeof(ObservableCollection<TimeWindowEntry>))
                return new ObservableCollection<TimeWindowEntry>(value.Split(',').Select(w => w.Split('-'))
                    .Select(w => new TimeWindowEntry { Start = w[0], Ende = w[1] }));
            // Every other type is converted with the invariant culture, so decimals use '.' as the
            // separator.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static void Print(int number, string csv, SignalEngineIndicator indicator, RenderContext context)
        {
            // With no candles this is -1, and every series then prints 0.
            int last = indicator.CurrentBar - 1;
            Console.WriteLine($"=== Instanz {number}: {csv}, {indicator.CurrentBar} Kerzen ===");
            Console.WriteLine($"--- Serien am letzten Bar ({last}) ---");
            foreach (var series in indicator.DataSeries.OfType<ValueDataSeries>())
                Console.WriteLine($"{series.Name} = {(last >= 0 && last < series.Count ? series[last] : 0m)}");
            Console.WriteLine("--- Signale ---");
            foreach (var s in indicator.Signals)
                Console.WriteLine($"Bar {s.BarIndex} {indicator.GetCandle(s.BarIndex).Time:yyyy-MM-dd HH:mm} {s.Type} {(s.Direction > 0 ? "Long" : "Short")} {s.Price}");
            Console.WriteLine("--- Gesperrte Bars ---");
            // Blocked bars are printed in bar order, each with the guard names recorded for it.
            foreach (var b in indicator.BlockedBars.OrderBy(b => b.Key))
                Console.WriteLine($"Bar {b.Key} {indicator.GetCandle(b.Key).Time:yyyy-MM-dd HH:mm} gesperrt durch {b.Value}");
            Console.WriteLine("--- Zeichenaufrufe ---");
            foreach (var call in context.Calls) Console.WriteLine(call);
        }
    }
}
