/*
 * Forwards the page's appearing and disappearing events to its binding context through
 * IEventInterface. Any exception is reported to App Center instead of escaping the lifecycle
 * callback.
 */
using System;
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    public partial class PoiCarouselPage
    {
        public PoiCarouselPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                // The explicit cast throws when the context does not implement IEventInterface,
                // which lands in the catch. A null context casts to null and returns early.
                var binding = (IEventInterface)BindingContext;
                if (binding == null)
                    return;
                binding.OnDisappearing();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                var lifecycleHandler = (IEventInterface)BindingContext;
                if (lifecycleHandler != null)
                {
                    // Awaiting keeps errors from the async handler inside this try block, so they
                    // get tracked.
                    await lifecycleHandler.OnAppearing();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public void OnBackPressed()
        {
        }
    }
}
