/*
 * Shows a short-lived AR hint popup whose animation and text are picked by the ArFeedbaclType
 * bindable property. A change to that property runs OnArFeedbaclTypeChanged, which fills the
 * Lottie view and labels, makes the popup visible and resets the shared timer. When the timer
 * passes, the property goes back to None, and the default branch hides the popup.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Utilities;
using Xamarin.Essentials;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArFeedbackControl : ContentView
    {
        readonly ITranslator _translator;

        public ArFeedbackControl()
        {
            InitializeComponent();

            // The translator comes from the Unity container in CoreInit, so that container must be
            // built before this control is created.
            _translator = (ITranslator)CoreInit.Container.Resolve(typeof(ITranslator));
            // The _timer field initializer runs before this constructor body, so subscribing here
            // works even though the field is declared at the end.
            _timer.OnPassed += OnPassedTimer;
        }

        void OnPassedTimer(object sender, EventArgs args)
        {
            // Whatever thread raises OnPassed, the property and UI changes are made on the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Setting None instead of hiding the popup directly keeps the property current, so
                // setting the same feedback type again later counts as a change.
                ArFeedbaclType = ArFeedback.None;
            });
        }

        public ArFeedback ArFeedbaclType
        {
            get { return (ArFeedback)GetValue(ArFeedbaclTypeProperty); }
            set
            {
                SetValue(ArFeedbaclTypeProperty, value);
                
            }
        }

        public static readonly BindableProperty ArFeedbaclTypeProperty =
            BindableProperty.Create(propertyName: nameof(ArFeedbaclType),
                returnType: typeof(ArFeedback),
                declaringType: typeof(ArFeedbackControl),
                defaultValue: ArFeedback.None,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnArFeedbaclTypeChanged);

        /// <summary>
        /// Xamarin.Forms raises propertyChanged only when the value differs, so setting the current
        /// type again neither shows the popup again nor resets the timer.
        /// </summary>
        static void OnArFeedbaclTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = (ArFeedbackControl)bindable;
            var feedbackType = (ArFeedback)newValue;

            switch (feedbackType)
            {
                case ArFeedback.Scanning:
                    controller.Scanning();
                    break;
                case ArFeedback.SoundOn:
                    controller.SoundOn();
                    break;
                case ArFeedback.TapObject:
                    controller.TapObject();
                    break;
                // None, and any value not listed, only hides the popup and leaves the animation
                // and labels as they were.
                default:
                    controller.FadeBahavior.IsPopupVisible = false;
                    break;
            }

        }

        void Scanning()
        {
            AnimationLottie.Animation = "searchar.json";
            AnimationLottie.HeightRequest = 200;
            AnimationLottie.Scale = 2;
            TitleLabel.Text = _translator.Get("ScanningFeedbackTitle");
            SubTitleLabel.Text = _translator.Get("ScanningFeedbackSubTitle");
            FadeBahavior.IsPopupVisible = true;
            // Scanning and SoundOn pass 5000 and TapObject passes 8000, so the tap hint stays up
            // longest.
            _timer.Reset(5000);
        }

        void SoundOn()
        {
            AnimationLottie.Animation = "soundon.json";
            AnimationLottie.HeightRequest = 60;
            AnimationLottie.Scale = 1;
            TitleLabel.Text = _translator.Get("SoundOnFeedbackTitle");
            // Clearing the subtitle removes text left over from a prior Scanning hint.
            SubTitleLabel.Text = "";
            FadeBahavior.IsPopupVisible = true;
            _timer.Reset(5000);
        }

        void TapObject()
        {
            AnimationLottie.Animation = "tapobject.json";
            AnimationLottie.HeightRequest = 60;
            AnimationLottie.Scale = 2;
            TitleLabel.Text = _translator.Get("TapObjectFeedbackTitle");
            SubTitleLabel.Text = "";
            FadeBahavior.IsPopupVisible = true;
            _timer.Reset(8000);
        }

        /// <summary>
        /// One timer serves all types, so a new hint before it passes calls Reset again and
        /// replaces the earlier duration.
        /// </summary>
        readonly Timer _timer = new Timer();
    }
}
