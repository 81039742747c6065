// Stand-in of the charting platform's SDK (not the real one): the indicator's series list; written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ATAS.Indicators
{
    public class SeriesCollection : IEnumerable<IDataSeries>
    {
        private readonly List<IDataSeries> _series = new List<IDataSeries>();
        private readonly Indicator _owner;

        internal SeriesCollection(Indicator owner)
        {
            _owner = owner;
        }

        // A new ValueDataSeries is sized at once to the indicator's current bar count.
        public void Add(IDataSeries series)
        {
            if (series == null)
                throw new ArgumentNullException(nameof(series));
            if (series is ValueDataSeries vds)
                vds.Resize(_owner.CurrentBar);
            _series.Add(series);
        }

        public IEnumerator<IDataSeries> GetEnumerator() => _series.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void ResizeAll(int count)
        {
            foreach (IDataSeries s in _series)
            {
                if (s is ValueDataSeries vds)
                    vds.Resize(count);
            }
        }

        internal void ClearAll()
        {
            foreach (IDataSeries s in _series)
            {
                if (s is ValueDataSeries vds)
                    vds.Clear();
            }
        }
    }
}
