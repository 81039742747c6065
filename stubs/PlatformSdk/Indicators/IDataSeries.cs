// Stand-in of the charting platform's SDK (not the real one): series interface; written from the plug-in's calls.
namespace ATAS.Indicators
{
    public interface IDataSeries
    {
        string Name { get; }

        int Count { get; }

        // Values come back as boxed decimal.
        object this[int index] { get; }
    }
}
