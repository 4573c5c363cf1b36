// Stand-in for the Plugin.MediaManager package (not served here): the states of the player.
namespace MediaManager.Player
{
    public enum MediaPlayerState
    {
        Stopped,
        Playing,
        Paused
    }
}
