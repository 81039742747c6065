// Stand-in of the charting platform's SDK (not the real one): a horizontal channel drawn by the user;
// written from the plug-in's calls.
namespace ATAS.Indicators.Drawing
{
    public class HorizontalChannel
    {
        public decimal FirstPrice { get; set; }

        public decimal SecondPrice { get; set; }

        public System.Drawing.Color Background { get; set; }
    }
}
