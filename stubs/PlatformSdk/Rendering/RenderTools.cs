// Stand-in of the charting platform's SDK (not the real one): font and pens; written from the plug-in's calls.
namespace OFT.Rendering.Tools
{
    public class RenderFont
    {
        public RenderFont(string fontName, float size)
        {
            Name = fontName;
            Size = size;
        }

        public string Name { get; }

        public float Size { get; }
    }

    public class RenderPen
    {
        public RenderPen(System.Drawing.Color color)
        {
            Color = color;
        }

        public System.Drawing.Color Color { get; }
    }

    public static class RenderPens
    {
        public static RenderPen Gray { get; } = new RenderPen(System.Drawing.Color.Gray);
    }
}
