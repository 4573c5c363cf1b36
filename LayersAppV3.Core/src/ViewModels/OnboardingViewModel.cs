/*
 * Shows a four-slide onboarding carousel and asks for location access by requesting the current
 * position. After that request the modal closes whatever the outcome of a LogicException. When the
 * page disappears, a layer search refresh is started without waiting for it, and any failure is
 * reported through HandleInitFailure.
 */
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.ViewModels.MapSubModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace LayersAppV3.Core.ViewModels
{
    public class OnboardingViewModel : BaseViewModel
    {
        #region Fields

        private ObservableRangeCollection<OnboardingView> carouselContent;
        private readonly GeolocationLogic _geolocationLogic;
        private readonly IAppSettings _settings;

        #endregion

        #region Properties
        public IAsyncDelegateCommand RequestPermissionCommand { get; set; }

        public ObservableRangeCollection<OnboardingView> CarouselContent
        {
            get => carouselContent;
            set => SetPropertyValue(ref carouselContent, value);
        }

        #endregion

        #region Constructors

        public OnboardingViewModel(ITranslator translator, ILocalDataContext localDataContext, Plugin.Geolocator.Abstractions.IGeolocator geolocator, IAppSettings settings)
        {
            RequestPermissionCommand = new AsyncDelegateCommand(RequestPermission);
            _settings = settings;
            // The geolocation logic is built directly from the injected translator, data context
            // and geolocator, not resolved from the container.
            _geolocationLogic = new GeolocationLogic(translator, localDataContext, geolocator);

            // The field has no initializer, so in the constructor this check always creates the
            // collection.
            if (CarouselContent == null) CarouselContent = new ObservableRangeCollection<OnboardingView>();
            // Four slides are added, each with a Lottie-style JSON animation file and localized
            // heading and text. Only the fourth slide has ButtonVisible set to true.
            CarouselContent.AddRange(new[] { new OnboardingView() { AnimationUrl = "onboarding_1.json", Heading = translator.Get("WelcomeMessage"), Text = translator.Get("Onboarding1Text"), ButtonVisible = false },
                new OnboardingView() { AnimationUrl = "onboarding_2.json", Text = translator.Get("Onboarding2Text"), Heading = translator.Get("Onboarding2Header"), ButtonVisible = false},
                new OnboardingView() { AnimationUrl = "onboarding_3.json", Text = translator.Get("Onboarding3Text"), Heading = translator.Get("Onboarding3Header"), ButtonVisible = false},
                new OnboardingView() { AnimationUrl = "onboarding_4.json", Text = translator.Get("Onboarding4Text"), Heading = translator.Get("Onboarding4Header"), ButtonVisible = true },
            });
        }

        #endregion

        #region Properties
        /// <summary>
        /// RefreshLayers reads this property, so it must be assigned before OnDisappearing runs.
        /// </summary>
        public LayerSearchListControlModel LayerSearchList { get; set; }
        #endregion

        #region Override Methods

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // The refresh is fire-and-forget: OnDisappearing returns at once, and the continuation
            // runs only if the task ends faulted.
            RefreshLayers().ContinueWith(HandleInitFailure, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task RefreshLayers()
        {
            // The current place is fetched, then set on the list, and only then is the list
            // initialized.
            var currentPlace = await LayerSearchList.GetCurrentPlace();
            LayerSearchList.SetCurrentPlace(currentPlace);
            await LayerSearchList.Init();
        }
        #endregion

        #region Private Methods
        void HandleInitFailure(Task t)
        {
            // Task.Exception is an AggregateException. Its first inner exception is reported, with
            // its type name added as a property.
            var e = t.Exception?.InnerException;
            if (e != null)
            {
                var properties = new System.Collections.Generic.Dictionary<string, string> { { "Type", e?.GetType().ToString() } };
                Crashes.TrackError(e, properties);
            }
            else
            {
                // If there is no inner exception, a placeholder exception is tracked instead, so
                // the failure is still recorded.
                Crashes.TrackError(new Exception("exception context does not exist"));
            }
        }

        private async Task RequestPermission()
        {
            try
            {
                // The returned location is discarded; the call is made here for the permission
                // request it triggers.
                await _geolocationLogic.GetCurrentLocation();
            }
            catch (LogicException exception)
            {
                var properties = new System.Collections.Generic.Dictionary<string, string> { { "Title", exception.Title }, { "Message", exception.Message } };
                // A LogicException is recorded as an analytics event with its title and message,
                // not as a crash, and the flow continues.
                Analytics.TrackEvent("GetLocationFailure", properties);
            }
            // Reached after success or a LogicException, so in both cases onboarding closes.
            await Navigation.PopModalAsync();
        }
        #endregion
    }

    /// <summary>
    /// One carousel slide. Only ButtonVisible goes through SetPropertyValue; the other three are
    /// plain auto-properties set once in the object initializer.
    /// </summary>
    public class OnboardingView : BindableBase
    {
        bool buttonVisible = false;
        public bool ButtonVisible
        {
            get => buttonVisible;
            set => SetPropertyValue(ref buttonVisible, value);
        }
        public string AnimationUrl { get; set; }
        public string Heading { get; set; }
        public string Text { get; set; }
    }
}
