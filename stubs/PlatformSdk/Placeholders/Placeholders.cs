// Stand-in of the charting platform's SDK (not the real one): the plug-in only imports these three namespaces
// and uses nothing from them; each placeholder type exists only so that the usings resolve.

namespace ATAS.Indicators.Technical
{
    // Placeholder: makes the namespace exist; not part of any API.
    public static class TechnicalNamespace
    {
    }
}

namespace ATAS.DataFeedsCore
{
    // Placeholder: makes the namespace exist; not part of any API.
    public static class DataFeedsCoreNamespace
    {
    }
}

namespace OFT.Rendering.Settings
{
    // Placeholder: makes the namespace exist; not part of any API.
    public static class RenderingSettingsNamespace
    {
    }
}
