/*
 * Contract for components that draw into a RenderContext for a given DrawingLayouts value.
 */
using ATAS.Indicators;
using OFT.Rendering.Context;

namespace ATAS_Indikator.Rendering
{
    internal interface IChartRenderer
    {
        void Render(RenderContext context, DrawingLayouts layout);
    }
}
