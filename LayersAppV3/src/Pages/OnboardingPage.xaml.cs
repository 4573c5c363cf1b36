/*
 * Sets up an onboarding page whose swipe-instruction Lottie animation replays in a loop with a
 * fade. The constructor builds the XAML, speeds the animation up and hooks its finished event.
 * Each time the animation finishes, the handler fades it out, rewinds it while hidden, fades it
 * back in and plays it again. Any exception is reported to App Center.
 */
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    #region XAML
    [XamlCompilation(XamlCompilationOptions.Compile)]
    #endregion XAML
    public partial class OnboardingPage : BasePage
    {
        public OnboardingPage()
        {
            InitializeComponent();
            // InitializeComponent must run first, because SwipeAnimation is created from the XAML.
            SwipeInstructionAnimationSetup(SwipeAnimation);
        }

        protected static void SwipeInstructionAnimationSetup(Lottie.Forms.AnimationView animation)
        {
            animation.Speed = 1.5f;
            animation.OnFinishedAnimation += Animation_OnFinishedAnimation;
        }

        static async void Animation_OnFinishedAnimation(object sender, EventArgs e)
        {
            try
            {
                if (sender is Lottie.Forms.AnimationView animationView)
                {
                    animationView.FadeTo(0, 1000);
                    // The fade-out is not awaited, so this 1000 ms delay matches its duration and
                    // the rewind happens once the view is invisible.
                    await Task.Delay(1000);
                    animationView.Progress = 0;
                    animationView.FadeTo(1, 500);
                    // Playing again raises OnFinishedAnimation on the next finish, which repeats
                    // this cycle.
                    animationView.PlayAnimation();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(
                  ex, new System.Collections.Generic.Dictionary<string, string>() { { "Xamarin", "Just a Xamarin Bug" } });
            }
        }
    }
}
