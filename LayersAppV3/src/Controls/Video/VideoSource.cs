using Xamarin.Forms;

namespace LayersAppV3.Controls.Video
{
    /// <summary>
    /// Where a VideoPlayer reads its clip from.
    /// </summary>
    public abstract class VideoSource : Element
    {
    }
}
