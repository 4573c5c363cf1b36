using System;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// A company's profile, from an account QR code or link, with the layers it owns, nearest
    /// first. ProfileData is set before the page is shown.
    /// </summary>
    public class AccountLayersViewModel : BaseViewModel
    {
        private readonly ILayersLogic _layersLogic;
        private readonly IGeolocationLogic _geolocationLogic;
        private readonly IDialogs _dialogs;
        private readonly ITranslator _translator;

        private ProfileDataDto _profileData;
        private int _resultCount;

        public ProfileDataDto ProfileData
        {
            get => _profileData;
            set => SetPropertyValue(ref _profileData, value);
        }

        public ObservableRangeCollection<Layer> Layers { get; } = new ObservableRangeCollection<Layer>();

        public int ResultCount
        {
            get => _resultCount;
            set => SetPropertyValue(ref _resultCount, value);
        }

        public IAsyncDelegateCommand OpenWebsiteCommand { get; }
        public IDelegateCommand LayerTapCommand { get; }

        public AccountLayersViewModel(ILayersLogic layersLogic, IGeolocationLogic geolocationLogic, IDialogs dialogs, ITranslator translator)
        {
            _layersLogic = layersLogic;
            _geolocationLogic = geolocationLogic;
            _dialogs = dialogs;
            _translator = translator;

            OpenWebsiteCommand = new AsyncDelegateCommand(OpenWebsite);
            LayerTapCommand = new DelegateCommand<Layer>(OpenLayer);
        }

        /// <summary>
        /// Loads the layers once; the page calls this as well as its base page, and the busy flag
        /// keeps the second call out.
        /// </summary>
        public override async Task OnAppearing()
        {
            if (IsBusy || Layers.Any() || ProfileData == null)
                return;

            IsBusy = true;
            try
            {
                var place = await GetPosition();
                var layers = await _layersLogic.GetLayersByAccount(ProfileData.UserId, place.Latitude, place.Longitude);
                await MainThread.InvokeOnMainThreadAsync(() => Layers.ReplaceRange(layers ?? Enumerable.Empty<Layer>()));
                ResultCount = Layers.Count;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(_translator.Get("NetworkConnectivityError"), _translator.Get("CouldNotGetLayers"), null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The user's position, or the default place when it cannot be had.
        /// </summary>
        private async Task<(double Latitude, double Longitude)> GetPosition()
        {
            try
            {
                var position = await _geolocationLogic.GetCurrentLocation();
                return (position.Latitude, position.Longitude);
            }
            catch (LogicException)
            {
                var place = Constants.DefaultLocation();
                return (place.Latitude, place.Longitude);
            }
        }

        private async Task OpenWebsite()
        {
            if (string.IsNullOrEmpty(ProfileData?.WebsiteUrl))
                return;

            await Browser.OpenAsync(ProfileData.WebsiteUrl, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Opens the layer's detail page from the layers tab, as a search result would; the layer
        /// is added to the results so the detail page can show it on the map.
        /// </summary>
        private void OpenLayer(Layer layer)
        {
            var layersViewModel = CoreInit.LayersViewModelInstance;
            var results = layersViewModel.SearchListControl.Layers;
            if (results != null && results.All(l => l.Id != layer.Id))
                results.Insert(0, layer);

            layersViewModel.OpenDetailLayerCommand.Execute(layer);
        }
    }
}
