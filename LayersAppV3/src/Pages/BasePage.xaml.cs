/*
 * Base content page that forwards page lifecycle events to its binding context when that context
 * implements IEventInterface, and reports failures to App Center. Appearing subscribes the app
 * sleep and resume callbacks, awaits the view model's OnAppearing, then logs an analytics event.
 * Disappearing records the view model as LifecycleHandler and notifies it, and the back button is
 * offered to the view model first. Sleep and resume reach the view model only through
 * LifecycleHandler. Every exception from a view model call is tracked with the page type name and
 * install id, then rethrown.
 */
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
        public BasePage()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Assigned only in OnDisappearing, so OnSleep and OnResume do nothing until the page has
        /// disappeared at least once.
        /// </summary>
        public IEventInterface LifecycleHandler { get; set; }

        private void SubscribeLifecycleEvents()
        {
            // Both callbacks are registered with this page as subscriber and point at the virtual
            // OnSleep and OnResume, so subclasses can override what happens.
            AppLifecycle.SubscribeOnSleep(this, OnSleep);
            AppLifecycle.SubscribeOnResume(this, OnResume);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
           
            try
            { 
                if (BindingContext is IEventInterface baseViewModel)
                {
                    LifecycleHandler = baseViewModel;
                    baseViewModel?.OnDisappearing();
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> { { "Page",GetType().Name }, { "DeviceId", CoreInit.InstallId } };
                Crashes.TrackError(ex, properties);
                throw;
            }
        }
        protected override async void OnAppearing()
        {
            SubscribeLifecycleEvents();
            base.OnAppearing();
            var properties = new Dictionary<string, string> { { "Page", this.GetType().Name }, { "DeviceId", CoreInit.InstallId } };
            try
            {
                var viewModel = BindingContext;
                if (viewModel is IEventInterface lifecycleHandler) await lifecycleHandler.OnAppearing();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
                throw;
            }
            // Reached only when the view model call succeeded, because the catch rethrows.
            Analytics.TrackEvent($"OnAppearing - {this.GetType().Name}", properties);
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A true result means the view model consumed the press, so the default back
                // navigation is skipped; otherwise the base behavior decides.
                if (BindingContext is IEventInterface eventInterface)
                    if (eventInterface.OnBackPressed()) return true;
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> { { "Page", GetType().Name }, { "DeviceId", CoreInit.InstallId } };
                Crashes.TrackError(ex, properties);
                throw;
            }
            return base.OnBackButtonPressed();
        }

        protected virtual void OnSleep()
        {
            LifecycleHandler?.OnSleep();
        }

        protected virtual void OnResume()
        {
            LifecycleHandler?.OnResume();
        }


    }

}
