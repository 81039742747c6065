namespace ATAS_Indikator.Core.Models
{
    /// <summary>
    /// One signal of a bar: Direction +1 is long, -1 short; Type is the source's name or one of
    /// the combined types "AND", "CLUSTER" and "SUPRA".
    /// </summary>
    public class SignalDto
    {
        public int BarIndex { get; set; }
        public decimal Price { get; set; }
        public int Direction { get; set; }
        public string Type { get; set; }
    }
}
