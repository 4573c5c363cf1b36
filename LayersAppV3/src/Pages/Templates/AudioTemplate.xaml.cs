/*
 * Plays a template's audio through a MediaManager VideoView that is placed in PlayerContainer. A
 * plain BaseTemplate binding context is wrapped in an AudioTemplateViewModel, and the rest of the
 * page casts back to that model. On appearing, a player is built only once the shared
 * CrossMediaManager is stopped: at once if it already is, after an awaited Stop on iOS, or from a
 * one-shot StateChanged handler on other platforms. On disappearing, playback stops, the player is
 * removed and failures go to App Center Crashes with the template id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
using MediaManager;
using MediaManager.Forms;
using MediaManager.Playback;
using MediaManager.Player;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioTemplate : BaseTemplatePage
    {
        public AudioTemplate()
        {
            InitializeComponent();
            BaseTemplatePage.SwipeInstructionAnimationSetup(LottieAnimation);
        }

        protected override async void OnBindingContextChanged()
        {
            try
            {
                // The exact type match excludes the view model, so reassigning BindingContext
                // below re-enters this method without wrapping again.
                if (this.BindingContext?.GetType() == typeof(BaseTemplate))
                    await BindingContextChangedAsync();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            // Runs after the wrap, even when the wrap failed, so the base page always sees the
            // final context.
            base.OnBindingContextChanged();
        }

        private async Task BindingContextChangedAsync()
        {
            var template = this.BindingContext as BaseTemplate;
            AudioTemplateViewModel vm = new AudioTemplateViewModel()
            {
                Template = template
            };
            // The "Audio" bindings on each created player resolve against this view model.
            this.BindingContext = vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                await OnAppearingAsync();
            }
            catch (Exception e)
            {
                var vm = this.BindingContext as AudioTemplateViewModel;
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "TemplateId", vm?.Template?.Id }
                };
                Crashes.TrackError(e, properties);
            }
        }

        private async Task OnAppearingAsync()
        {
            // Every branch ends with one fresh player in PlayerContainer, provided the stop
            // completes.
            if (CrossMediaManager.Current.State == MediaPlayerState.Stopped)
            {
                var videoView = CreatePlayer();
                videoView.SetBinding(VideoView.SourceProperty,"Audio");

                this.PlayerContainer.Children.Add(videoView);
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (!CrossMediaManager.Current.IsStopped())
                        await CrossMediaManager.Current.Stop();

                    var videoView = CreatePlayer();
                    videoView.SetBinding(VideoView.SourceProperty,"Audio");

                    this.PlayerContainer.Children.Add(videoView);
                }
                else
                {
                    // The handler is subscribed before Stop so the Stopped transition is not
                    // missed.
                    CrossMediaManager.Current.StateChanged += StateChange;
                    await CrossMediaManager.Current.Stop();
                }
            }
        }

        private void StateChange(object sender, StateChangedEventArgs e)
        {
            // The handler detaches on its first event, whatever the state, so a player is added
            // only if that first event reports Stopped.
            CrossMediaManager.Current.StateChanged -= StateChange;
            try
            {
                if (e.State == MediaPlayerState.Stopped)
                {
                    var videoView = CreatePlayer();
                    videoView.SetBinding(VideoView.SourceProperty,"Audio");

                    this.PlayerContainer.Children.Add(videoView);
                }
            }
            catch (Exception exception)
            {
                var vm = this.BindingContext as AudioTemplateViewModel;
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "TemplateId", vm?.Template?.Id }
                };
                Crashes.TrackError(exception, properties);
            }
        }

        private VideoView CreatePlayer()
        {
            // This assumes the wrap has already happened; a null vm would throw when AutoPlay is
            // read.
            var vm = this.BindingContext as AudioTemplateViewModel;
            VideoView v = new VideoView()
            {
                ShowControls = true,
                AutoPlay = vm.AutoPlay == "on",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VideoAspect = MediaManager.Video.VideoAspectMode.AspectFill,
            };

            // On iOS the player is 50 high and always autoplays. For example, when vm.AutoPlay is
            // "off", AutoPlay is still set to true and the handler below pauses playback.
            if (Device.RuntimePlatform == Device.iOS)
            {
                v.HeightRequest = 50;
                v.AutoPlay = true;

                // Only a model value of exactly "on" skips the immediate pause.
                if (vm.AutoPlay != "on")
                    CrossMediaManager.Current.StateChanged += StopAudioImmediatelyOniOS;

                v.BackgroundColor = Color.Transparent;

            }

            return v;
        }

        private async void StopAudioImmediatelyOniOS(object sender, StateChangedEventArgs e)
        {
            // This acts on the first state that is neither Stopped nor Paused, such as Playing,
            // and then unsubscribes. Earlier Stopped or Paused events leave it attached.
            if (e.State != MediaPlayerState.Stopped && e.State != MediaPlayerState.Paused)
            {
                await CrossMediaManager.Current.Pause();
                CrossMediaManager.Current.StateChanged -= StopAudioImmediatelyOniOS;
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                // This removes the pause handler in case it never fired, so later playback
                // elsewhere is not paused by this page.
                CrossMediaManager.Current.StateChanged -= StopAudioImmediatelyOniOS;
                if (!CrossMediaManager.Current.IsStopped())
                    await CrossMediaManager.Current.Stop();

                // Clearing the container lets the next OnAppearing add a single fresh player
                // instead of stacking players.
                this.PlayerContainer.Children.Clear();
            }
            catch (Exception e)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>();
                if (this.BindingContext is AudioTemplateViewModel vm)
                {
                    properties.Add("TemplateId", vm.Template?.Id);
                    properties.Add("LayerId", vm.Template?.Layer?.Id);
                }

                Crashes.TrackError(e, properties);
            }
        }
    }
}
