namespace ATAS_Indikator.Core.Models
{
    /// <summary>Screen rectangle of a drawn panel, in pixels.</summary>
    public class UiRectDto
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
