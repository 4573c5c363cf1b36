// Stand-in for the Plugin.MediaManager package (not served here): the one media manager of the
// app. It keeps the queue, the current item and the player state, and raises StateChanged each
// time the state changes. No sound is played: the state follows the calls.
using System;
using System.Threading.Tasks;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;

namespace MediaManager
{
    public interface IMediaManager
    {
        IMediaPlayer MediaPlayer { get; }
        IMediaQueue Queue { get; }
        MediaPlayerState State { get; }
        event EventHandler<StateChangedEventArgs> StateChanged;
        bool IsStopped();
        Task<IMediaItem> Play(string uri);
        Task Play();
        Task Pause();
        Task PlayPause();
        Task Stop();
    }

    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new MediaManagerImplementation();
    }

    public class MediaManagerImplementation : IMediaManager
    {
        private readonly MediaQueue _queue = new MediaQueue();

        public IMediaPlayer MediaPlayer { get; } = new MediaPlayer();
        public IMediaQueue Queue => _queue;
        public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;
        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool IsStopped() => State == MediaPlayerState.Stopped;

        /// <summary>Makes the uri the queue's only and current item and plays it.</summary>
        public Task<IMediaItem> Play(string uri)
        {
            var item = new MediaItem(uri);
            _queue.Clear();
            _queue.Add(item);
            _queue.Current = item;
            SetState(MediaPlayerState.Playing);
            return Task.FromResult<IMediaItem>(item);
        }

        /// <summary>Plays the current item again, if there is one.</summary>
        public Task Play()
        {
            if (_queue.Current != null)
                SetState(MediaPlayerState.Playing);
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            if (State == MediaPlayerState.Playing)
                SetState(MediaPlayerState.Paused);
            return Task.CompletedTask;
        }

        public Task PlayPause() => State == MediaPlayerState.Playing ? Pause() : Play();

        public Task Stop()
        {
            SetState(MediaPlayerState.Stopped);
            return Task.CompletedTask;
        }

        private void SetState(MediaPlayerState state)
        {
            if (State == state)
                return;
            State = state;
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }
    }
}
