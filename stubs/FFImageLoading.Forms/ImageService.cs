// Stand-in for the FFImageLoading package (not served here): ImageService, the loader behind
// every CachedImage; the app pauses it while a list is dragged.
namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>True while image loading is paused.</summary>
        public bool IsPaused { get; private set; }

        /// <summary>Pauses or resumes image loading; cancelRunning also drops loads in progress.</summary>
        public void SetPauseWork(bool pauseWork, bool cancelRunning = false)
        {
            IsPaused = pauseWork;
        }
    }
}
