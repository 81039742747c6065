// Stand-in of the charting platform's SDK (not the real one): enums; written from the plug-in's calls.
namespace ATAS.Indicators
{
    public enum VisualMode
    {
        Line,
        UpArrow,
        DownArrow,
        Dots
    }

    public enum DrawingLayouts
    {
        Historic,
        LatestBar,
        Final
    }
}
