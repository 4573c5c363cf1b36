// Stand-in for the Plugin.MediaManager package (not served here): the player settings the app
// sets.
namespace MediaManager.Player
{
    public interface IMediaPlayer
    {
        /// <summary>A VideoView added to a page shows the player's video without being attached by hand.</summary>
        bool AutoAttachVideoView { get; set; }
    }

    public class MediaPlayer : IMediaPlayer
    {
        public bool AutoAttachVideoView { get; set; }
    }
}
