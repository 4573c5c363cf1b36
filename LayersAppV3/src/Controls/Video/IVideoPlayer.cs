/*
 * Declares a controller contract that exposes a video's playback status and duration, plus the
 * three states that status can take.
 */
namespace LayersAppV3.Controls.Video {
    using System;

    public interface IVideoPlayerController {
        VideoStatus Status   { get; set; }
        TimeSpan    Duration { get; set; }
    }

    public enum VideoStatus {
        NotReady,
        Playing,
        Paused
    }
}
