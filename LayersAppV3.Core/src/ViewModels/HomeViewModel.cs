using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Utilities;
using LayersAppV3.Core.Utilities.Interfaces;
using LayersDTO;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// The first page: a search (what, where, when), a QR scanner and three quick starts. Each of
    /// them opens the tabbed page, whose layers tab then searches with what was chosen here.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        private readonly IAppSettings _settings;
        private readonly ITranslator _translator;
        private readonly IDialogs _dialogs;
        private readonly IGeolocationLogic _geolocationLogic;

        private PlaceBindable _place;
        private string _textInput;
        private DateTime _time = DateTime.Now.Date;

        public PlaceBindable Place
        {
            get => _place;
            set => SetPropertyValue(ref _place, value);
        }

        public string TextInput
        {
            get => _textInput;
            set => SetPropertyValue(ref _textInput, value);
        }

        public DateTime Time
        {
            get => _time;
            set => SetPropertyValue(ref _time, value);
        }

        public List<TypeOption> TypeOptions { get; }

        public ICommand TextInputCompletedCommand { get; }
        public ICommand WhenTappedCommand { get; }
        public ICommand WhereTappedCommand { get; }
        public ICommand QrTapCommand { get; }

        /// <summary>
        /// Set by the page: opens its date picker, false when it could not.
        /// </summary>
        public Func<bool> OpenDatePicker { get; set; }

        /// <summary>
        /// Set by the app: builds the tabbed page (layers and profile) with the argument its
        /// layers tab starts from.
        /// </summary>
        public Func<INavigationArgument, Page> CreateTabbedPage { get; set; }

        public HomeViewModel(IAppSettings settings, ITranslator translator, IDialogs dialogs, IGeolocationLogic geolocationLogic)
        {
            _settings = settings;
            _translator = translator;
            _dialogs = dialogs;
            _geolocationLogic = geolocationLogic;

            TextInputCompletedCommand = new AsyncDelegateCommand(() => OpenLayers(SearchArgument()));
            WhenTappedCommand = new DelegateCommand(WhenTapped);
            WhereTappedCommand = new AsyncDelegateCommand(WhereTapped);
            QrTapCommand = new AsyncDelegateCommand(QrTapped);

            var quickStartCommand = new AsyncDelegateCommand<TypeOption>(QuickStart);
            TypeOptions = new List<TypeOption>
            {
                new TypeOption { Title = "Discover", Description = translator.Get("DiscoverDescription"), Image = "Rocket", Type = QuickLayerType.Discover, TappedCommand = quickStartCommand },
                new TypeOption { Title = "Routes", Description = translator.Get("RoutesDescription"), Image = "Routes_Yellow", Type = QuickLayerType.Routes, TappedCommand = quickStartCommand },
                new TypeOption { Title = "Games", Description = translator.Get("GamesDescription"), Image = "Games", Type = QuickLayerType.Games, TappedCommand = quickStartCommand }
            };
        }

        /// <summary>
        /// The search starts around the user's position, or the default place without one; a
        /// place picked later is kept.
        /// </summary>
        public override async Task OnAppearing()
        {
            if (Place != null)
                return;

            try
            {
                var position = await _geolocationLogic.GetCurrentLocation();
                Place = new PlaceBindable
                {
                    Name = _translator.Get("CurrentLocation"),
                    Latitude = position.Latitude,
                    Longitude = position.Longitude
                };
            }
            catch (LogicException)
            {
                Place = Constants.DefaultLocation();
            }
        }

        private SearchModelNavigationArgument SearchArgument() => new SearchModelNavigationArgument
        {
            Place = Place ?? Constants.DefaultLocation(),
            SearchText = TextInput,
            Time = Time
        };

        /// <summary>
        /// The chosen kind of layer is kept in the settings, where the layers tab reads it.
        /// </summary>
        private async Task QuickStart(TypeOption option)
        {
            _settings.QuickLayerType = option.Type;
            await OpenLayers(SearchArgument());
        }

        /// <summary>
        /// The tabs become the main page, as the app's links make them: the code that clears the
        /// modal stack (a notification tap, a route opened on the map) expects only the pages
        /// opened over the tabs in it.
        /// </summary>
        private Task OpenLayers(INavigationArgument argument)
        {
            Application.Current.MainPage = CreateTabbedPage(argument);
            return Task.CompletedTask;
        }

        private void WhenTapped()
        {
            if (OpenDatePicker is null || !OpenDatePicker())
                _dialogs.ShowDialog("Could not open date picker", "Could not open date picker", null, "OK");
        }

        private async Task WhereTapped()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            var vm = await CoreInit.Container.ResolveAsync<PlaceSelectViewModel>();
            vm.CurrentPlace = Place;
            vm.OnClosePlaceSelect += (sender, place) => Place = place;
            await Navigation.PushModalAsync(await ViewFactory.Instance.CreatePageAsync(vm));
            IsBusy = false;
        }

        /// <summary>
        /// A scanned layer or account opens the tabbed page on it; a discount opens its own page.
        /// </summary>
        private async Task QrTapped()
        {
            try
            {
                var qrService = await CoreInit.Container.ResolveAsync<IQrService>();
                var filters = new HashSet<QrType> { QrType.Layer, QrType.LayerId, QrType.Discount, QrType.Account };
                var result = await qrService.ScanQr(Navigation, filters, _translator.Get("QrCodeScannerInfo"));
                switch (result)
                {
                    case DiscountResult discountResult:
                        var discountPage = new DeeplinkHelper().GetDiscountLinkPage(discountResult.Value.ToString(), () => Navigation.PopModalAsync());
                        await Navigation.PushModalAsync(discountPage);
                        break;
                    case LayerIdResult layerIdResult:
                        await OpenLayers(new QrLayerIdArgument(layerIdResult.Value));
                        break;
                    case LayerResult layerResult:
                        await OpenLayers(new QrLayerArgument(layerResult.Value));
                        break;
                    case AccountResult accountResult:
                        await OpenLayers(new QrAccountArgument(accountResult.Value));
                        break;
                }
            }
            catch (LogicException ex)
            {
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }
        }
    }
}
