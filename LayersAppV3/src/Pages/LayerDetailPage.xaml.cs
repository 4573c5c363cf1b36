/*
 * Loads the view model's web link on a background thread each time the page appears, when it has
 * one, and reports any failure through App Center's crash tracking instead of letting it escape
 * the async void override.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LayersAppV3.Core;
using LayersAppV3.Core.ViewModels;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayerDetailPage : BasePage
    {
        public LayerDetailPage()
            =>InitializeComponent();

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                var vm = BindingContext as LayerDetailViewModel;
                // Awaiting this background work routes its exceptions into the catch below.
                await Task.Run(async () =>
                {
                    // A null WebpageLink skips the load, so a layer without a link starts no
                    // request.
                    if (vm.WebpageLink != null) await vm.LoadWebLink();
                });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

        }
    }
}
