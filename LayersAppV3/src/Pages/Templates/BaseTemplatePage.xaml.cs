/*
 * Gives derived template pages a helper that speeds up a Lottie swipe-instruction animation and
 * makes it loop: each time it finishes, it fades out, rewinds, fades back in and plays again.
 */
using Lottie.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Pages.Templates
{
	public partial class BaseTemplatePage : BasePage
    {
        public BaseTemplatePage ()
		{
			InitializeComponent ();
        }

        /// <summary>
        /// The handler is static, so one method serves every view set up here and finds its view
        /// through the sender.
        /// </summary>
        protected static void SwipeInstructionAnimationSetup(AnimationView animation)
        {
            animation.Speed = 1.5f;
            animation.OnFinishedAnimation += Animation_OnFinishedAnimation;
        }

        private static async void Animation_OnFinishedAnimation(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    AnimationView animationView = (AnimationView)sender;
                    animationView.FadeTo(0, 1000);

                    // Waits out the one-second fade-out before rewinding, so the jump back to the
                    // start stays hidden.
                    await Task.Delay(1000);

                    animationView.Progress = 0f;

                    animationView.FadeTo(1, 500);
                    animationView.PlayAnimation();
                }
            }
            catch (Exception ex)
            {
                // The handler is async void, so errors are caught and reported to App Center here
                // rather than reaching a caller.
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Xamarin", "Just a Xamarin Bug" } });
            }
        }
    }
}
