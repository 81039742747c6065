/*
 * Base for chart renderers: it keeps the indicator, which must not be null, and forwards Render to
 * the subclass's OnRender.
 */
using System;
using OFT.Rendering.Context;

namespace ATAS_Indikator.Rendering
{
    /// <summary>
    /// Abstrakte Basisklasse, die gemeinsame Guards kapselt
    /// </summary>
    internal abstract class RendererBase : IChartRenderer
    {
        protected readonly ATAS.Indicators.Indicator Indicator;
        
        protected abstract void OnRender(RenderContext context);

        protected RendererBase(ATAS.Indicators.Indicator indicator)
        {
            Indicator = indicator ?? throw new ArgumentNullException(nameof(indicator));
        }

        public void Render(RenderContext context, ATAS.Indicators.DrawingLayouts layout)
        {
            // Only the Final layout pass with a non-null context reaches OnRender; every other
            // layout returns without drawing.
            if (layout != ATAS.Indicators.DrawingLayouts.Final || context == null)
                return;

            OnRender(context);
        }
    }
}
