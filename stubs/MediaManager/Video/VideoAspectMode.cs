// Stand-in for the Plugin.MediaManager package (not served here): how a video fills its view.
namespace MediaManager.Video
{
    public enum VideoAspectMode
    {
        AspectFit,
        AspectFill
    }
}
