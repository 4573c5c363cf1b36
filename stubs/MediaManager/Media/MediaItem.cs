// Stand-in for the Plugin.MediaManager package (not served here): an item in the play queue, with
// the details a media notification shows.
namespace MediaManager.Media
{
    public interface IMediaItem
    {
        string MediaUri { get; }
        string Title { get; set; }
        string AlbumImageUri { get; set; }
    }

    public class MediaItem : IMediaItem
    {
        public MediaItem(string mediaUri)
        {
            MediaUri = mediaUri;
        }

        public string MediaUri { get; }
        public string Title { get; set; }
        public string AlbumImageUri { get; set; }
    }
}
