// Stand-in of the charting platform's SDK (not the real one): one decimal per bar; written from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace ATAS.Indicators
{
    public class ValueDataSeries : IDataSeries
    {
        private readonly List<decimal> _values = new List<decimal>();

        public ValueDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public VisualMode VisualType { get; set; }

        public System.Windows.Media.Color Color { get; set; }

        public bool ScaleIt { get; set; }

        public bool ShowZeroValue { get; set; }

        public int Width { get; set; }

        public int Count => _values.Count;

        public decimal this[int bar]
        {
            get
            {
                Check(bar);
                return _values[bar];
            }
            set
            {
                Check(bar);
                _values[bar] = value;
            }
        }

        object IDataSeries.this[int index] => this[index];

        // Sets every value to 0; the length (one value per bar) stays.
        public void Clear()
        {
            for (int i = 0; i < _values.Count; i++)
                _values[i] = 0m;
        }

        // Grows the series with zeros up to count values (never shrinks).
        internal void Resize(int count)
        {
            while (_values.Count < count)
                _values.Add(0m);
        }

        private void Check(int bar)
        {
            if (bar < 0 || bar >= _values.Count)
                throw new ArgumentOutOfRangeException(nameof(bar), bar, $"Series '{Name}' holds {_values.Count} values.");
        }
    }
}
