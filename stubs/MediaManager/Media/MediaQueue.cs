// Stand-in for the Plugin.MediaManager package (not served here): the play queue and its current
// item.
using System.Collections.ObjectModel;

namespace MediaManager.Media
{
    public interface IMediaQueue
    {
        IMediaItem Current { get; }
    }

    public class MediaQueue : ObservableCollection<IMediaItem>, IMediaQueue
    {
        public IMediaItem Current { get; internal set; }
    }
}
