// Stand-in for the Lottie.Forms package (not served here): AnimationView, a view that plays a
// Lottie animation file. It keeps the file name, playback settings and playing state as bindable
// properties; no frame is drawn, so no frame ever finishes the animation here.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum RepeatMode
    {
        Infinite,
        Reverse
    }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), default(string),
                propertyChanged: (b, o, n) => ((AnimationView)b).StartIfAutoPlay());

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false,
                propertyChanged: (b, o, n) => ((AnimationView)b).StartIfAutoPlay());

        public static readonly BindableProperty RepeatModeProperty =
            BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Infinite);

        public static readonly BindableProperty SpeedProperty =
            BindableProperty.Create(nameof(Speed), typeof(float), typeof(AnimationView), 1f);

        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(float), typeof(AnimationView), 0f);

        private static readonly BindablePropertyKey IsPlayingPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsPlaying), typeof(bool), typeof(AnimationView), false);

        public static readonly BindableProperty IsPlayingProperty = IsPlayingPropertyKey.BindableProperty;

        /// <summary>Raised when a run of the animation reaches its end.</summary>
        public event EventHandler OnFinishedAnimation;

        /// <summary>File name of the Lottie JSON animation, e.g. "scan.json".</summary>
        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>Starts playing as soon as there is an animation.</summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }

        public float Speed
        {
            get => (float)GetValue(SpeedProperty);
            set => SetValue(SpeedProperty, value);
        }

        /// <summary>Position in the animation, from 0 (start) to 1 (end).</summary>
        public float Progress
        {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public bool IsPlaying => (bool)GetValue(IsPlayingProperty);

        /// <summary>Plays the animation from its current progress.</summary>
        public void PlayAnimation()
        {
            if (!string.IsNullOrEmpty(Animation))
                SetValue(IsPlayingPropertyKey, true);
        }

        private void StartIfAutoPlay()
        {
            if (AutoPlay)
            {
                Progress = 0f;
                PlayAnimation();
            }
        }
    }
}
