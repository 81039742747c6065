// Stand-in of the charting platform's SDK (not the real one): indicator with a container region; written from the plug-in's calls.
namespace ATAS.Indicators
{
    public abstract class ExtendedIndicator : Indicator
    {
        public Container Container { get; } = new Container();
    }

    public class Container
    {
        public System.Drawing.Rectangle Region { get; set; } = new System.Drawing.Rectangle(0, 0, 1200, 600);
    }
}
