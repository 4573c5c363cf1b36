// Stand-in for the Plugin.MediaManager.Forms package (not served here): VideoView, the player
// view of the audio page. It keeps its bindable properties and, with AutoPlay, hands its Source
// to CrossMediaManager.Current to play; nothing is drawn.
using Xamarin.Forms;

namespace MediaManager.Forms
{
    public class VideoView : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(VideoView), default(string),
                propertyChanged: (b, o, n) => ((VideoView)b).PlayIfAutoPlay());

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoView), false);

        public static readonly BindableProperty ShowControlsProperty =
            BindableProperty.Create(nameof(ShowControls), typeof(bool), typeof(VideoView), false);

        public static readonly BindableProperty VideoAspectProperty =
            BindableProperty.Create(nameof(VideoAspect), typeof(Video.VideoAspectMode), typeof(VideoView), Video.VideoAspectMode.AspectFit);

        /// <summary>Uri or file path of the media.</summary>
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>Plays Source as soon as it is set.</summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        /// <summary>Shows play/pause and seek controls over the view.</summary>
        public bool ShowControls
        {
            get => (bool)GetValue(ShowControlsProperty);
            set => SetValue(ShowControlsProperty, value);
        }

        public Video.VideoAspectMode VideoAspect
        {
            get => (Video.VideoAspectMode)GetValue(VideoAspectProperty);
            set => SetValue(VideoAspectProperty, value);
        }

        private void PlayIfAutoPlay()
        {
            if (AutoPlay && !string.IsNullOrEmpty(Source))
                CrossMediaManager.Current.Play(Source);
        }
    }
}
