// Stand-in for the FFImageLoading.Svg.Forms package (not served here): 002 only imports its
// namespace (InboxPersonalPoiPage), so the namespace holds the one view it is known for.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    /// <summary>A CachedImage whose source is an SVG file.</summary>
    public class SvgCachedImage : CachedImage
    {
    }
}
