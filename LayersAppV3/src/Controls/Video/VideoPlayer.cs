/*
 * Cross-platform video view whose three bindable properties carry state between a page and the
 * platform renderer: a page sets Source, while Status and Duration are written through
 * IVideoPlayerController.
 */
using System;
using Xamarin.Forms;

namespace LayersAppV3.Controls.Video
{
    /// <summary>
    /// A video view; a platform renderer plays Source. The renderer reports the playback state and
    /// the clip length through IVideoPlayerController.
    /// </summary>
    public class VideoPlayer : View, IVideoPlayerController
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), default(VideoSource));

        /// <summary>
        /// Reads NotReady until a status is written.
        /// </summary>
        public static readonly BindableProperty StatusProperty =
            BindableProperty.Create(nameof(Status), typeof(VideoStatus), typeof(VideoPlayer), VideoStatus.NotReady);

        /// <summary>
        /// TimeSpan.Zero until a clip length is written; TimeSpanNotZeroConverter turns that zero
        /// into false.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(VideoPlayer), TimeSpan.Zero);

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public VideoStatus Status
        {
            get => (VideoStatus)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        public TimeSpan Duration
        {
            get => (TimeSpan)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }
    }
}
