// Stand-in of the charting platform's SDK (not the real one): indicator base class with host-side driving
// methods; written from the plug-in's calls.
using System;
using System.Collections.Generic;
using OFT.Rendering.Context;

namespace ATAS.Indicators
{
    public abstract class Indicator
    {
        private readonly List<Candle> _candles = new List<Candle>();
        private bool _disposed;

        protected Indicator()
        {
            DataSeries = new SeriesCollection(this);
            ChartInfo = new ChartInfo(this);
        }

        public SeriesCollection DataSeries { get; }

        // Number of candles fed so far; the last index is CurrentBar - 1.
        public int CurrentBar => _candles.Count;

        public ChartInfo ChartInfo { get; }

        public decimal TickSize { get; set; } = 1m;

        public string Instrument { get; set; }

        public Candle GetCandle(int bar)
        {
            if (bar < 0 || bar >= _candles.Count)
                throw new ArgumentOutOfRangeException(nameof(bar), bar, $"{_candles.Count} candles fed so far.");
            return _candles[bar];
        }

        protected abstract void OnCalculate(int bar, decimal value);

        protected virtual void OnNewPrice(int bar, decimal price)
        {
        }

        protected virtual void OnRender(RenderContext context, DrawingLayouts layout)
        {
        }

        protected virtual void OnDispose()
        {
        }

        // ---- host side ----

        // Appends a candle, grows every ValueDataSeries to CurrentBar, then calls OnCalculate(bar, close).
        public void AddCandle(Candle candle)
        {
            if (candle == null)
                throw new ArgumentNullException(nameof(candle));
            _candles.Add(candle);
            DataSeries.ResizeAll(CurrentBar);
            OnCalculate(CurrentBar - 1, candle.Close);
        }

        // Price update of the last bar: sets Close, widens High/Low, then calls OnNewPrice.
        public void UpdateLastPrice(decimal price)
        {
            if (_candles.Count == 0)
                throw new InvalidOperationException("No candle fed yet.");
            Candle last = _candles[_candles.Count - 1];
            last.Close = price;
            if (price > last.High)
                last.High = price;
            if (price < last.Low)
                last.Low = price;
            OnNewPrice(CurrentBar - 1, price);
        }

        // Zeroes every ValueDataSeries, then calls OnCalculate for every bar in order.
        public void RecalculateValues()
        {
            DataSeries.ClearAll();
            for (int bar = 0; bar < _candles.Count; bar++)
                OnCalculate(bar, _candles[bar].Close);
        }

        // Calls OnRender once per DrawingLayouts value, in enum order.
        public void Render(RenderContext context)
        {
            foreach (DrawingLayouts layout in Enum.GetValues<DrawingLayouts>())
                OnRender(context, layout);
        }

        // Calls OnDispose once; later calls do nothing.
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            OnDispose();
        }

        internal IReadOnlyList<Candle> Candles => _candles;
    }
}
