/*
 * Runs the layers screen. It creates one shared map state and one search model and hands both to a
 * search-list sub-model and a map sub-model. It then turns user commands, QR scans, notifications
 * and navigation arguments into new searches or opened layer pages. The search inputs (place,
 * date, category buttons, filters and finished text input) raise a private event. After the first
 * InitLayers, that event is wired to DoInitLayers, which rebuilds the search model from the
 * screen's properties and reloads the list. Opening a layer sets the shared busy flag, reuses or
 * downloads the layer, and passes it to the map sub-model or to a detail page. Failures are
 * reported to App Center Crashes and most are also shown in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Utilities;
using LayersAppV3.Core.Utilities.Interfaces;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using LayersAppV3.Core.ViewModels.MapSubModels;
using LayersAppV3.Core.ViewModels.PersonalRoutes;
using LayersAppV3.Core.ViewModels.PopUps;
using LayersDTO;
using LayersDTO.PersonalRoute;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using SelneNor.Core.Auth;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps.Bindings;
using Unity;
using PersonalRoute = LayersDTO.PersonalRoute;
using Position = LayersDTO.Position;
using Route = LayersDTO.PersonalRoute.Route;


// ReSharper disable AsyncVoidLambda

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Result layers live in SearchListControl.Layers and the layer on the map in
    /// MapControlModel.Layer; this class works on those two through their members.
    /// </summary>
    public class LayersViewModel : BaseViewModel
    {
        /// <summary>
        /// Built in the constructor from the injected services rather than resolved from the
        /// container. It is used to download single layers and the layers of a profile.
        /// </summary>
        private readonly LayersLogic _layersLogic;
        private readonly IDialogs _dialogs;
        private readonly IAnswerLogic _answerLogic;
        private readonly IOfflineLogic _offlineLogic;
        /// <summary>
        /// Read for QuickLayerType, ShowEducationLayers, LastActiveLayerId, AutoTranslate and
        /// OnboardingSeen, and written for several of them, so choices persist between sessions.
        /// </summary>
        private readonly IAppSettings _settings;
        private readonly ITranslator _translator;
        private readonly IAccountLogic _accountLogic;

        /// <summary>
        /// When true, OnAppearing returns right after the base call and skips re-init, sub-model
        /// wiring, argument handling and onboarding.
        /// </summary>
        public bool OnAppearingCalledFromCode;

        /// <summary>
        /// Most parameters are passed on to LayersLogic and the two sub-models rather than stored.
        /// The order matters: LayerSearchModel, MapSharedBindable, RefreshMapCommand and
        /// MoveMapCommand must exist before the sub-models that take them are built. The
        /// _notification field initializer has already run, so the handlers below can be attached.
        /// </summary>
        public LayersViewModel(IAuthManager authManager, IAppSettings settings, ITranslator translator,
            IDialogs dialogs,
            IServiceDataContext context, ILocalDataContext localDataContext, IGeolocator geolocator, IPermissions permissions, IConnectivity connectivity,
            IPoiAvailabilityLogic poiAvailabilityLogic, IAnswerLogic answerLogic, IOfflineLogic offlineLogic, IDiscountLogic discountLogic, IAccountLogic accountLogic)
        {
            _settings = settings;
            _translator = translator;
            _layersLogic = new LayersLogic(authManager, settings, translator, context, localDataContext, geolocator, permissions, connectivity);
            _offlineLogic = offlineLogic;

            _settings = settings;
            _dialogs = dialogs;
            _answerLogic = answerLogic;
            _accountLogic = accountLogic;

            RefreshMapCommand = new AsyncDelegateCommand(RefreshMap);
            // OpenDetailayer and LoadFromDetail handle their exceptions themselves, so these async
            // lambdas do not rely on the command to catch anything.
            OpenDetailLayerCommand = new Command<Layer>(async layer => await OpenDetailayer(layer));
            PoiCountTappedCommand = new Command<Layer>(async layer => await LoadFromDetail(layer));
            MoveMapCommand = new DelegateCommand(MapMoveOverViewPoint);
            OpenLayerCommand = new AsyncDelegateCommand<Layer>(OpenLayer);
            DownloadLayerCommand = new AsyncDelegateCommand(DownloadLayerFromCarousel);

            // This same instance is handed to both sub-models below. Later changes made through
            // it, for example by OpenFiltersAsync, are made on the object they received.
            LayerSearchModel = new LayerSearchModel
            {
                When = DateTime.Now,
                ShowEducationLayers = settings.ShowEducationLayers
            };

            // Both background jobs run on the thread pool and are not awaited. The continuation
            // runs however the task ends, and CrashTask reports only the faulted or cancelled
            // outcomes.
            Task.Run(_offlineLogic.UpdateLocalLayers).ContinueWith(t => CrashTask(t, "The Sync layers task was killed for unknown reasons."));
            Task.Run(_answerLogic.SendUnsentAnswers).ContinueWith(t => CrashTask(t, "The sendUnsentAnswers task was killed for unknown reasons."));
            
            // We retrieve all layers.
            LayerSearchModel.Range = 999999;
            
            _dialogs = dialogs;
            _layersLogic = new LayersLogic(authManager, settings, translator, context, localDataContext, geolocator, permissions, connectivity);


            // One instance is shared with both sub-models, so IsBusyBlock and MapActive set here
            // are the values they see too.
            MapSharedBindable = new MapSharedBindable();
            SearchListControl = new LayerSearchListControlModel(authManager, settings, translator, dialogs, context, localDataContext, geolocator, permissions, connectivity, MapSharedBindable,
                LayerSearchModel, RefreshMapCommand, MoveMapCommand, offlineLogic, discountLogic);
            // CloseNavigation is passed as a callback. MoveToRegionRequest is passed so the map
            // sub-model and MapMoveOverViewPoint act on the same request object.
            MapControlModel = new MapControlModel(permissions, translator, dialogs, localDataContext, context, settings, MapSharedBindable, CloseNavigation, LayerSearchModel,
                MoveToRegionRequest, OpenLayerCommand, poiAvailabilityLogic, answerLogic, offlineLogic, authManager);

            // The handler is an async void lambda, so this try is the only place its errors are
            // handled. A wrong event-args type fails the cast and is tracked like any failure from
            // opening the POI.
            _notification.NotificationReceived += async (sender, eventArgs) =>
            {
                try
                {
                    var evtData = (NotificationEventArgs)eventArgs;
                    await OpenNotificationPoi(evtData.PoiIdToOpen);
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Registered on iOS only. Dismissing the notification clears the pending POI on
                // the main thread.
                _notification.NotificationDismissed += ((object sender, EventArgs eventArgs) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SessionManager.ResetPoiToOpenAfterNotification();
                    });
                });
            }

            // Sets the three category flags from the persisted QuickLayerType before any search,
            // because SetSearchListControl reads GamesActive and RoutesActive to build LayerTypes.
            UpdateCategoryButtonActive();
        }

        /// <summary>
        /// As a field initializer this runs before the constructor body, which attaches handlers to
        /// it.
        /// </summary>
        private readonly INotificationService _notification = DependencyService.Get<INotificationService>();

        /// <summary>
        /// Stays true until InitLayers has finished its first list init. It then gates the one-time
        /// subscription of DoInitLayers and the ShowEducationLayers check in OnAppearing.
        /// </summary>
        private bool _firstOnAppearing = true;

        /// <summary>
        /// Subscriber of OnSearchPropertyChanged. Because it is async void, every exception is
        /// caught here. A LogicException shows its own title and message; anything else shows the
        /// translated generic texts and is tracked. The finally clears IsBusyBlock on every path,
        /// including when a caller such as OpenFiltersAsync left it set. CloseSwipeView must have
        /// been assigned by the view before this runs.
        /// </summary>
        private async void DoInitLayers(object sender, EventArgs e)
        {
            try
            {
                CloseSwipeView.Invoke();
                MapSharedBindable.IsBusyBlock = true;
                await InitLayers();
                MapSharedBindable.IsBusyBlock = false;
            }
            catch (LogicException ex)
            {
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }
            catch (Exception ex)
            {
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
                Crashes.TrackError(ex);
            }
            finally
            {
                MapSharedBindable.IsBusyBlock = false;
            }
        }

        /// <summary>
        /// With no argument, the search is built from the screen's Place, Time and SearchInput;
        /// with an argument, from the argument's values. The list then reloads. Only the first
        /// completed call subscribes DoInitLayers, so later calls do not stack handlers.
        /// </summary>
        private async Task InitLayers(SearchModelNavigationArgument searchModel = null)
        {
            if (searchModel == null)
                await SetSearchListControl();
            else
                SetSearchListControl(searchModel);

            await SearchListControl.Init();

            // Because the subscription comes after Init, property assignments made during the
            // first call raise the event with no subscriber and cause no extra search.
            if (!_firstOnAppearing) return;

            _firstOnAppearing = false;

            OnSearchPropertyChanged += DoInitLayers;
        }

        /// <summary>
        /// Copies a navigation argument into the screen properties and into the list's search
        /// model. On later calls the Place and Time setters can raise OnSearchPropertyChanged,
        /// which starts DoInitLayers alongside this call.
        /// </summary>
        private void SetSearchListControl(SearchModelNavigationArgument searchModel)
        {
            Place = searchModel.Place;
            SearchInput = searchModel.SearchText;
            Time = searchModel.Time;

            // A null Place becomes a Place with a null name at latitude 0 and longitude 0.
            var place = new Place { Name = Place?.Name, Latitude = Place?.Latitude ?? 0, Longitude = Place?.Longitude ?? 0 };
            SearchListControl.SetCurrentPlace(place);

            // Event is always false. Game and Route follow the category flags, so with Discover
            // active both are false.
            SearchListControl.LayerSearchModel.LayerTypes = new LayerTypeProperty
            {
                Event = false,
                Game = GamesActive,
                Route = RoutesActive
            };

            SearchListControl.LayerSearchModel.When = searchModel.Time;

            // The search centre falls back to 0,0 only when the argument carries no place.
            SearchListControl.LayerSearchModel.Where = new Position
            {
                Latitude = searchModel.Place?.Latitude ?? 0,
                Longitude = searchModel.Place?.Longitude ?? 0
            };

            SearchListControl.LayerSearchModel.SearchDescription = searchModel.SearchText;

            SearchListControl.LayerSearchModel.ShowEducationLayers = _settings.ShowEducationLayers;
        }

        /// <summary>
        /// Asks SearchListControl for the device's current place and hands it back to it. The
        /// search centre below still comes from the screen's Place property, not from that fetched
        /// place.
        /// </summary>
        private async Task SetSearchListControl()
        {
            var currentPlace = await SearchListControl.GetCurrentPlace();
            SearchListControl.SetCurrentPlace(currentPlace);

            // The ??= assigns only while Place is null. It goes through the Place setter, which
            // raises the search event once a subscriber exists.
            Place ??= Constants.DefaultLocation();

            SearchListControl.LayerSearchModel.LayerTypes = new LayerTypeProperty
            {
                Event = false,
                Game = GamesActive,
                Route = RoutesActive
            };

            // Time defaults to today's date at midnight, so an untouched picker searches from the
            // start of today.
            SearchListControl.LayerSearchModel.When = Time;

            SearchListControl.LayerSearchModel.Where = new Position
            {
                Latitude = Place?.Latitude ?? 0,
                Longitude = Place?.Longitude ?? 0
            };

            SearchListControl.LayerSearchModel.SearchDescription = SearchInput;

            SearchListControl.LayerSearchModel.ShowEducationLayers = _settings.ShowEducationLayers;
        }

        // ICommand implementation
        public ICommand OpenFilterCommand => new Command(async () => await OpenFiltersAsync());
        /// <summary>
        /// Each of these expression-bodied properties builds a new Command on every read. A binding
        /// keeps whichever instance it read.
        /// </summary>
        public ICommand OnListTapCommand => new Command(() => MapSharedBindable.MapActive = true);
        public ICommand OnMapTapCommand => new Command(() => MapSharedBindable.MapActive = false);
        public ICommand TextInputCompletedCommand => new Command(TextInputCompleted);
        /// <summary>
        /// The category commands persist the choice, refresh the three flags and then raise the
        /// search event. That event runs DoInitLayers only after the first InitLayers; before that
        /// the null-conditional invoke does nothing.
        /// </summary>
        public ICommand OnDiscoverTapCommand => new Command(() =>
        {
            _settings.QuickLayerType = QuickLayerType.Discover;
            UpdateCategoryButtonActive();
            OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);
        });
        public ICommand OnRoutesTapCommand => new Command(() =>
        {
            _settings.QuickLayerType = QuickLayerType.Routes;
            UpdateCategoryButtonActive();
            OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);
        });
        public ICommand OnGamesTapCommand => new Command(() =>
        {
            _settings.QuickLayerType = QuickLayerType.Games;
            UpdateCategoryButtonActive();
            OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);
        });
        public ICommand WhenTappedCommand => new Command(WhenTapped);
        public ICommand WhereTappedCommand => new Command(async () => await WhereTappedAsync());
        public ICommand QrTapCommand => new Command(async () => await QrTappedAsync());

        /// <summary>
        /// The scanner is limited to four QR types and the result is dispatched by its runtime
        /// type. Only a LogicException is caught, tracked and shown. IsBusyBlock is cleared after
        /// the catch. On iOS, OnAppearing is then called directly so a stored navigation argument
        /// is processed.
        /// </summary>
        private async Task QrTappedAsync()
        {
            MapSharedBindable.IsBusyBlock = true;
            try
            {
                var qrService = await CoreInit.Container.ResolveAsync<IQrService>();
                HashSet<QrType> filters =
                    new HashSet<QrType> { QrType.Answer, QrType.LayerComplete, QrType.Discount, QrType.Account };
                var result = await qrService.ScanQr(Navigation, filters, _translator.Get("QrCodeScannerInfo"));
                CloseSwipeView.Invoke();
                // A null or unmatched result matches no case and leaves the switch with no action.
                switch (result)
                {
                    case DiscountResult discountResult:
                        await OpenDiscount(discountResult.Value.ToString());
                        break;
                    case LayerIdResult layerIdResult:
                        await OpenDetailByLayerId(layerIdResult.Value.ToString());
                        break;
                    case LayerResult layerIdResult:
                        await OpenDetailByFoundLayer(layerIdResult.Value);
                        break;
                    case AccountResult accountResult:
                        // Not opened here. OnAppearing reads this argument, fetches the account,
                        // pushes its page and then clears NavigationArgument.
                        NavigationArgument = new QrAccountArgument(accountResult.Value);
                        break;
                }
            }
            catch (LogicException ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }

            MapSharedBindable.IsBusyBlock = false;
            if (Device.RuntimePlatform == Device.iOS) await OnAppearing();
        }

        /// <summary>
        /// Builds the discount page on the thread pool and pushes it modally on the main thread.
        /// The callback handed to the helper pops that modal, also on the main thread.
        /// </summary>
        private async Task OpenDiscount(string discountId)
        {
            var helper = new DeeplinkHelper();
            var newPage = await Task.Run(() => helper.GetDiscountLinkPage(discountId, async () =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () => await Navigation.PopModalAsync());
            }));
            await MainThread.InvokeOnMainThreadAsync(async () => await Navigation.PushModalAsync(newPage));
        }

        // Public properties.
        public IAsyncDelegateCommand<Layer> OpenLayerCommand { get; set; }
        public Command<Layer> OpenDetailLayerCommand { get; set; }
        public Command<Layer> PoiCountTappedCommand { get; set; }
        public IAsyncDelegateCommand DownloadLayerCommand { get; set; }
        public IAsyncDelegateCommand RefreshMapCommand { get; set; }
        public IDelegateCommand MoveMapCommand { get; set; }
        /// <summary>
        /// Assigned by the view. It returns whether the date picker opened, and WhenTapped shows an
        /// error dialog when it is unset or returns false.
        /// </summary>
        public Func<bool> OpenDatePicker { get; set; }
        public LayerSearchModel LayerSearchModel { get; set; }
        public LayerSearchListControlModel SearchListControl { get; set; }
        public MapControlModel MapControlModel { get; set; }
        public MapSharedBindable MapSharedBindable { get; set; }
        public INavigationArgument NavigationArgument { get; set; }
        /// <summary>
        /// Assigned by the view. DoInitLayers, QrTappedAsync and OpenLayer invoke it without a null
        /// check, so it must be set before those run.
        /// </summary>
        public Action CloseSwipeView { get; set; }
        public Action DisappearSwipeView { get; set; }
        /// <summary>
        /// Shared with MapControlModel through the constructor. MapMoveOverViewPoint issues its
        /// region moves on this object.
        /// </summary>
        public MoveToRegionRequest MoveToRegionRequest { get; } = new();


        /// <summary>
        /// Raised by the Place and Time setters, the category commands, text completion, the filter
        /// page and OnAppearing. It has a subscriber only after the first InitLayers.
        /// </summary>
        private event EventHandler OnSearchPropertyChanged;

        private double widthOfPage = 0;
        /// <summary>
        /// Pushes derived widths to the map sub-model before storing the value. For example, a
        /// width of 400 gives a cell width of 320 and a layer row width of 370. The derived widths
        /// are rewritten even when the value is unchanged.
        /// </summary>
        public double WidthOfPage
        {
            get => widthOfPage;
            set
            {
                if (MapControlModel != null)
                {
                    MapControlModel.WidthOfCell = value - 80;
                    MapControlModel.WidthOfLayerRow = value - 30;
                }

                SetPropertyValue(ref widthOfPage, value);
            }
        }

        /// <summary>
        /// Discover starts active and the other two inactive, but the constructor overwrites all
        /// three from settings.
        /// </summary>
        private bool discoverActive = true;
        public bool DiscoverActive
        {
            get => discoverActive;
            set => SetPropertyValue(ref discoverActive, value);
        }
        private bool routesActive = false;
        public bool RoutesActive
        {
            get => routesActive;
            set => SetPropertyValue(ref routesActive, value);
        }
        private bool gamesActive = false;
        public bool GamesActive
        {
            get => gamesActive;
            set => SetPropertyValue(ref gamesActive, value);
        }

        private PlaceBindable _place;
        /// <summary>
        /// A change raises a search only when the coordinates differ and the stored value actually
        /// changes. A place with equal latitude and longitude but another name is not stored at
        /// all, and null to null is ignored.
        /// </summary>
        public PlaceBindable Place
        {
            get => _place;
            set
            {
                if (!IsSameLocation(_place, value) && SetPropertyValue(ref _place, value))
                    OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private DateTime _time = DateTime.Now.Date;
        /// <summary>
        /// Every real change of date raises the search event; setting the same date does not.
        /// </summary>
        public DateTime Time
        {
            get => _time;
            set
            {
                if (SetPropertyValue(ref _time, value))
                    OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private string _searchInput;
        /// <summary>
        /// Typing does not search; TextInputCompletedCommand raises the search event.
        /// </summary>
        public string SearchInput { get => _searchInput; set => SetPropertyValue(ref _searchInput, value); }
        private int _filterCount;
        /// <summary>
        /// Set from the filter page's result so the view can show how many filters are active.
        /// </summary>
        public int FilterCount { get => _filterCount; set => SetPropertyValue(ref _filterCount, value); }

        /// <summary>
        /// The IsBusy guard drops taps that arrive while the picker is being opened. IsBusy is
        /// cleared once the push returns, not when the picker closes.
        /// </summary>
        private async Task WhereTappedAsync()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            var vm = await CoreInit.Container.ResolveAsync<PlaceSelectViewModel>();

            // The picker gets a copy, so its edits reach Place only through OnClosePlaceSelect.
            // Assigning Place there goes through its setter and can trigger a new search.
            if (Place != null)
                vm.CurrentPlace = ClonePlaceBindable(Place);

            vm.OnClosePlaceSelect += (sender, currentPlace) =>
            {
                Place = currentPlace;
            };

            var newPage = await ViewFactory.Instance.CreatePageAsync(vm);
            await Navigation.PushModalAsync(newPage);

            IsBusy = false;
        }

        /// <summary>
        /// ShowDialog is not awaited here, and the fallback texts are fixed English strings rather
        /// than translator keys.
        /// </summary>
        private void WhenTapped()
        {
            if (OpenDatePicker is null || !OpenDatePicker())
                _dialogs.ShowDialog("Could not open date picker", "Could not open date picker", null,
                    "OK");
        }

        /// <summary>
        /// At most one flag is true. A QuickLayerType other than these three leaves all flags
        /// false.
        /// </summary>
        private void UpdateCategoryButtonActive()
        {
            DiscoverActive = _settings.QuickLayerType == QuickLayerType.Discover;
            RoutesActive = _settings.QuickLayerType == QuickLayerType.Routes;
            GamesActive = _settings.QuickLayerType == QuickLayerType.Games;
        }

        /// <summary>
        /// A true dialog result restarts the stored layer. Any other result clears
        /// LastActiveLayerId, so the same layer is not offered again.
        /// </summary>
        private async Task RequestRestartLastLayer()
        {
            LogOpenLastLayerRequest();

            var result = await _dialogs.ShowDialog(null, _translator.Get("OpenLastActiveLayerRequest"), _translator.Get("No"), _translator.Get("Yes"));
            if (result)
                await RestartLayer();
            else
                _settings.LastActiveLayerId = null;
        }

        private void LogOpenLastLayerRequest()
        {
            var additionalData = new Dictionary<string, string> { { "LayerId", _settings.LastActiveLayerId } };
            Analytics.TrackEvent("RequestOpenLastLayer", additionalData);
        }

        /// <summary>
        /// Looks up LastActiveLayerId among the current results and downloads the layer only when
        /// it is missing. If both fail, a dialog is shown and the id is cleared. Then the map is
        /// shown, the list offset is reset to 0 and LoadFromDetail does the opening. LoadFromDetail
        /// inserts only personal routes into the list and looks other layers up by id.
        /// </summary>
        private async Task RestartLayer()
        {
            LogOpenLastActiveLayer();

            var layer = SearchListControl.Layers.FirstOrDefault(l => l.Id == _settings.LastActiveLayerId);
            if (layer == null)
            {
                // Download it if it doesn't exist.
                layer = await _layersLogic.DownloadLayer(_settings.LastActiveLayerId);
                if (layer == null)
                {
                    await _dialogs.ShowDialog(null, "Doesn't exist", null, "OK");
                    _settings.LastActiveLayerId = null;
                    return;
                }
            }

            MapSharedBindable.MapActive = true;
            SearchListControl.CollectionViewYOffset = 0;
            await LoadFromDetail(layer);
        }

        private void LogOpenLastActiveLayer()
        {
            var additionalData = new Dictionary<string, string> { { "LayerId", _settings.LastActiveLayerId } };
            Analytics.TrackEvent("OpenLastLayer", additionalData);
        }

        /// <summary>
        /// Continuation for fire-and-forget tasks. A faulted task reports the first inner exception
        /// of its AggregateException with the install id. A cancelled task reports a new
        /// TaskCanceledException carrying the reason text. A task that succeeded reports nothing.
        /// </summary>
        private static void CrashTask(Task t, string unknownReason)
        {
            var additionalData = new Dictionary<string, string> { { "DeviceId", CoreInit.InstallId } };
            if (t.IsFaulted)
                Crashes.TrackError(t.Exception?.InnerException, additionalData);
            if (t.IsCanceled)
                Crashes.TrackError(new TaskCanceledException(unknownReason), additionalData);
        }

        /// <summary>
        /// Keeps the busy block on while the filter page is open. A null result ends the busy block
        /// and changes nothing. Otherwise the filter values are copied into the shared
        /// LayerSearchModel and the search event is raised, leaving the busy flag for DoInitLayers'
        /// finally to clear.
        /// </summary>
        private async Task OpenFiltersAsync()
        {
            MapSharedBindable.IsBusyBlock = true;
            var filters = await AwaitSelectedFilters();
            if (filters == null)
            {
                MapSharedBindable.IsBusyBlock = false;
                return;
            }
            
            // Replaces the Range that the constructor set, so from here on the filter's range
            // drives the search and MapMoveOverViewPoint.
            LayerSearchModel.Range = filters.Range;
            LayerSearchModel.MinimumRouteLength = filters.MinimumRouteLength;
            LayerSearchModel.MaximumRouteLength = filters.MaximumRouteLength;
            LayerSearchModel.Categories = filters.SelectedCategories;
            LayerSearchModel.Tags = filters.SelectedTags;
            FilterCount = filters.FilterCount;
            OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The TaskCompletionSource is created before the page is pushed. The push returns once the
        /// page is shown, and awaiting the source's Task is what waits until FilterViewModel
        /// completes it, or completes it with null.
        /// </summary>
        private async Task<FilterOptions> AwaitSelectedFilters()
        {
            var filtervm = await CoreInit.Container.ResolveAsync<FilterViewModel>();
            filtervm.Init(LayerSearchModel);
            filtervm.CompletionSource = new TaskCompletionSource<FilterOptions>();
            var filterpage = ViewFactory.Instance.CreatePage(filtervm);
            await Navigation.PushModalAsync(filterpage);
            return await filtervm.CompletionSource.Task;
        }

        /// <summary>
        /// Wires the sub-models, re-inits only when a navigation argument is present, refreshes map
        /// and list, handles QR or account arguments and shows onboarding once. Exceptions are
        /// tracked; only a LogicException also gets a dialog.
        /// </summary>
        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            if (OnAppearingCalledFromCode) return;

            // The screen is kept on while the carousel of layers is active; OnDisappearing turns
            // it off again.
            if (MapControlModel.CarouselLayersActive) DeviceDisplay.KeepScreenOn = true;

            try
            {
                // Copied on every appearing so both sub-models use the same navigation and close
                // command as this view model.
                SearchListControl.CloseModalCommand = CloseModalCommand;
                SearchListControl.Navigation = Navigation;
                MapControlModel.Navigation = Navigation;

                // A search argument inits with its values. Any other non-null argument inits from
                // the screen's current properties. No argument skips init here.
                var arg = NavigationArgument;
                if (arg is SearchModelNavigationArgument searchModel)
                    await InitLayers(searchModel);
                else if (NavigationArgument != null)
                    await InitLayers();

                // After the first init, a ShowEducationLayers setting that differs from the one
                // last searched with raises the search event so results are refreshed.
                if (!_firstOnAppearing && SearchListControl.LayerSearchModel.ShowEducationLayers !=
                    _settings.ShowEducationLayers)
                    OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);

                await MapControlModel.MapOnAppearing();
                await SearchListControl.LayerSearchListControlOnAppearing();

                switch (NavigationArgument)
                {
                    case QrLayerIdArgument action:
                        var layerId = action.LayerId.ToString();
                        await OpenDetailByLayerId(layerId);
                        break;
                    case QrLayerArgument layerArgument:
                        await OpenDetailByFoundLayer(layerArgument.Layer);
                        break;
                    // A failed account lookup is rethrown as a LogicException with translated
                    // texts. The catch below tracks it and shows it, and the finally clears the
                    // busy block.
                    case QrAccountArgument argument:
                        MapSharedBindable.IsBusyBlock = true;
                        var vm = await CoreInit.Container.ResolveAsync<AccountLayersViewModel>();
                        try
                        {
                            vm.ProfileData = await _accountLogic.GetAccountByUserId(argument.AccountId.ToString());
                        }
                        catch (Exception ex)
                        {
                            throw new LogicException(_translator.Get("NetworkConnectivityError"), _translator.Get("CouldNotGetAccount"), ex, ResultCode.Other);
                        }
                        var page = await ViewFactory.Instance.CreatePageAsync(vm);
                        page.Title = vm.ProfileData.Name;
                        MapSharedBindable.IsBusyBlock = false;
                        await Navigation.PushAsync(page);
                        break;
                }

                // The first time, the onboarding is shown over the results; closing it searches
                // again from the current place.
                if (!_settings.OnboardingSeen)
                {
                    // The flag is saved before the page is pushed, so a failure while showing the
                    // onboarding does not cause it to be shown again.
                    _settings.OnboardingSeen = true;
                    var onboarding = await CoreInit.Container.ResolveAsync<OnboardingViewModel>();
                    onboarding.LayerSearchList = SearchListControl;
                    await Navigation.PushModalAsync(await ViewFactory.Instance.CreatePageAsync(onboarding));
                }
            }
            catch (LogicException ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Clearing the argument means each navigation argument is handled on one appearing
                // only.
                NavigationArgument = null;
                MapSharedBindable.IsBusyBlock = false;
            }
        }

        /// <summary>
        /// An empty result clears the list on the main thread and stops. Otherwise the popup takes
        /// company details from the first layer, and the results are replaced on
        /// CoreInit.LayersViewModelInstance on the main thread before the popup is shown.
        /// </summary>
        private async Task DisplayAccountLayersAsync(string accountId)
        {
            var layers = await _layersLogic.GetLayersForProfile(accountId);
            if (!layers.Any())
            {
                await MainThread.InvokeOnMainThreadAsync(() => SearchListControl.Layers.Clear());
                return;
            }

            var vm = (ProfileQrScannedViewModel)CoreInit.Container.Resolve(typeof(ProfileQrScannedViewModel));
            var firstLayer = layers.First();
            vm.CompanyImageUrl = firstLayer.CompanyPicture;
            vm.CompanyName = firstLayer.CompanyName;
            var popUpService = DependencyService.Get<IPopUpPageService>();
            var newPage = ViewFactory.Instance.CreatePage(vm);
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await CoreInit.LayersViewModelInstance.SearchListControl.ReplaceResultsAsync(layers);
                popUpService.InitPopUpPage(newPage);
                popUpService.ShowPopUpPage();
            });
        }

        /// <summary>
        /// Prefers the instance already in the list. A downloaded layer is inserted at index 0,
        /// which shifts existing indexes by one. When Layers is null, the downloaded layer is
        /// opened without being inserted. A missing layer raises a LogicException for the caller to
        /// handle.
        /// </summary>
        private async Task OpenDetailByLayerId(string layerId)
        {
            var layer = SearchListControl.Layers?.FirstOrDefault(l => l.Id == layerId);
            if (layer is null)
            {
                layer = await _layersLogic.DownloadLayer(layerId);
                if (layer != null)
                    SearchListControl.Layers?.Insert(0, layer);
            }

            if (layer is null) throw new LogicException("Layer does not exist");
            await OpenDetailayer(layer);
        }

        /// <summary>
        /// If a layer with the same id is already in the list, that instance is opened rather than
        /// the scanned one. Otherwise the scanned layer is inserted at index 0.
        /// </summary>
        private async Task OpenDetailByFoundLayer(Layer layer)
        {
            var carouselLayer = SearchListControl.Layers?.FirstOrDefault(l => l.Id == layer.Id);
            if (carouselLayer is null)
            {
                carouselLayer = layer;
                SearchListControl.Layers?.Insert(0, layer);
            }

            await OpenDetailayer(carouselLayer);
        }

        /// <summary>
        /// Declared async void. The screen-on flag is cleared only after geolocation listening has
        /// stopped.
        /// </summary>
        public override async void OnDisappearing()
        {
            base.OnDisappearing();
            await CrossGeolocator.Current.StopListeningAsync();
            DeviceDisplay.KeepScreenOn = false;
        }

        /// <summary>
        /// Rereads map style and type from settings and the GPS state, because these can change
        /// while the app is in the background.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            MapControlModel.CurrentMapStyle = MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly, _settings);
            MapControlModel.CurrentMapType = MapHelper.GetMapType(_settings);

            MapControlModel.GpsNotEnabled = !CrossGeolocator.Current.IsGeolocationEnabled;
        }

        /// <summary>
        /// Personal routes missing from the list are inserted at index 0 first. The list is then
        /// searched by id and its index drives the carousel. The scroll is posted to the main
        /// thread without waiting, while the index, map flag and layer opening proceed. Any
        /// exception is tracked with the layer id and name, and no dialog is shown.
        /// </summary>
        public async Task LoadFromDetail(Layer layer)
        {
            try
            {
                if (layer.IsPersonalRoute && SearchListControl.Layers.All(c => c.Id != layer.Id))
                    SearchListControl.Layers.Insert(0, layer);

                var selectedLayer = SearchListControl.Layers?.FirstOrDefault(c => c.Id == layer.Id);
                var foundIndex = SearchListControl.Layers?.IndexOf(selectedLayer);

                if (foundIndex == -1)
                    throw new ArgumentNullException("The index of the layer does not exist","foundIndex");

                var layerIndex = foundIndex.Value;

                MainThread.BeginInvokeOnMainThread(async () => await MapControlModel.LayerScrollTo(layerIndex));
                MapControlModel.CarouselIndexLayer = layerIndex;
                MapSharedBindable.MapActive = true;
                await MapControlModel.OpenLayerCommand.ExecuteAsync(layer);
                await MapControlModel.MapOnAppearing();

            }
            catch (Exception ex)
            {
                var additionalData = new Dictionary<string, string> { { "LayerId", layer?.Id }, { "LayerName", layer?.Name } };
                Crashes.TrackError(ex, additionalData);
            }
        }

        /// <summary>
        /// With the carousel inactive, the current layer is reactivated in the background and the
        /// press is consumed. With the map visible, the view switches back and the press is
        /// consumed. Otherwise the base decides.
        /// </summary>
        public override bool OnBackPressed()
        {
            if (!MapControlModel.CarouselLayersActive)
            {
                MapControlModel.ActivateCurrentLayer(true).ContinueWith(t => CrashTask(t, "The ActivateCurrentLayer task was cancelled."));
                return true;
            }

            if (MapSharedBindable.MapActive)
            {
                // The returned task is not awaited, so the press is reported as handled
                // immediately.
                SwitchMapView(false);
                return true;
            }

            return base.OnBackPressed();
        }

        /// <summary>
        /// Handed to MapControlModel in the constructor as its close callback.
        /// </summary>
        private void CloseNavigation()
        {
            SearchListControl.CollectionViewYOffset = 9999;
        }

        private void TextInputCompleted()
        {
            OnSearchPropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// With first true, the transition animates from the first point to the second; otherwise
        /// it runs the other way. The second point's Y is lowered by the collapsed navigation bar
        /// height, and each run lasts 400 ms. The map is refreshed only when switching to it, and
        /// MapActive flips after a 50 ms delay. Android also gets a scroll message with -1.
        /// </summary>
        private async Task SwitchMapView(bool first)
        {
            var vm = (TransitionViewModel)CoreInit.Container.Resolve(typeof(TransitionViewModel));

            if (MapSharedBindable != null & first)
            {
                vm.StartX = MapSharedBindable.AnimationMapBindable.FirstX;
                vm.StartY = MapSharedBindable.AnimationMapBindable.FirstY;
                vm.EndX = MapSharedBindable.AnimationMapBindable.SecondX;
                vm.EndY = MapSharedBindable.AnimationMapBindable.SecondY - MapSharedBindable.CollapsedNavigationBarHeight;
                vm.DurationInMs = 400;

            }
            else if (MapSharedBindable != null)
            {
                vm.StartX = MapSharedBindable.AnimationMapBindable.SecondX;
                vm.StartY = MapSharedBindable.AnimationMapBindable.SecondY - MapSharedBindable.CollapsedNavigationBarHeight;
                vm.EndX = vm.EndX = MapSharedBindable.AnimationMapBindable.FirstX;
                vm.EndY = MapSharedBindable.AnimationMapBindable.FirstY;
                vm.DurationInMs = 400;
            }

            DependencyService.Get<IPopUpPageService>().InitPopUpPage(ViewFactory.Instance.CreatePage(vm));
            DependencyService.Get<IPopUpPageService>().ShowPopUpPage();

            if (!MapSharedBindable.MapActive)
                await MapControlModel.MapOnAppearing();

            await Task.Delay(50);
            MapSharedBindable.MapActive = !MapSharedBindable.MapActive;
            SearchListControl.CollectionViewYOffset = 0;
            if (Device.RuntimePlatform == Device.Android)
                MessagingCenter.Send(this, "ScrollPageLayersListAndroid", -1);
        }

        /// <summary>
        /// Clears the current selection and downloads the full layer unless it is a personal route.
        /// AR layers go to their own modal page when the device supports AR. Other layers re-init
        /// the map only when needed and are then activated. The busy block is cleared in finally.
        /// </summary>
        private async Task OpenLayer(Layer newLayer)
        {
            MapSharedBindable.IsBusyBlock = true;
            try
            {
                await MapControlModel.ClearSelection();

                if (!newLayer.IsPersonalRoute)
                    newLayer = await _layersLogic.DownloadLayer(newLayer.Id, true, false, true, newLayer.GameId);

                // With auto-translate on, online and not a game, each POI keeps only its template
                // count. For example, a POI with 3 templates ends with TemplateCount 3 and
                // Templates null.
                if (_settings.AutoTranslate && !newLayer.IsGame && Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    foreach (var poi in newLayer.Pois ?? Enumerable.Empty<Poi>())
                    {
                        poi.TemplateCount = poi.Templates?.Count() ?? 0;
                        poi.Templates = null;
                    }
                }

                if (newLayer.IsArLayer())
                {
                    var isSupported = await ArHelper.HasArSupport(_dialogs, _translator);
                    if (!isSupported)
                    {
                        MapSharedBindable.IsBusyBlock = false;
                        return;
                    }
                    var vm = await CoreInit.Container.ResolveAsync<ArMapViewModel>();
                    await vm.InitLayer(newLayer);
                    await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
                    MapSharedBindable.IsBusyBlock = false;
                    CloseSwipeView.Invoke();
                    MapControlModel.CarouselLayersActive = true;
                    return;
                }

                // Re-init happens when the id differs, when a lazy layer is replaced by a full
                // one, or when the map has no templates loaded and the new layer reports some. For
                // example, the same id with all templates null and a new POI with TemplateCount 2
                // re-inits.
                if (MapControlModel.Layer.Id != newLayer.Id ||
                    (MapControlModel.Layer.IsLazy() && !newLayer.IsLazy()) ||
                    (MapControlModel.Layer.Pois.All(c => c.Templates == null) && newLayer.Pois.Any(c => c.TemplateCount > 0)))
                {
                    await MapControlModel.InitLayer(newLayer);
                }

                await MapControlModel.ActivateCurrentLayer(true);
            }
            catch (LogicException ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> { { "NewLayerId", newLayer?.Id }, { "MapControlModelLayerId", MapControlModel?.Layer?.Id } };
                Crashes.TrackError(ex, properties);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
            }
            finally
            {
                MapSharedBindable.IsBusyBlock = false;
            }
        }

        /// <summary>
        /// After logging the tap, this opens the map's current layer in two cases. One is a
        /// non-personal layer with POIs whose templates are all null. The other is a personal
        /// route. In any other case the tap does nothing more.
        /// </summary>
        private async Task DownloadLayerFromCarousel()
        {
            Analytics.TrackEvent("Download Layer from carousel", new Dictionary<string, string>
            {
                {"Id", MapControlModel.Layer?.Id},
                {"Name", MapControlModel.Layer?.Name}
            });
            if (MapControlModel.Layer != null &&
                MapControlModel.Layer.Pois != null &&
                MapControlModel.Layer.Pois.All(c => c.Templates == null) &&
                !MapControlModel.Layer.IsPersonalRoute)
            {
                await OpenLayer(MapControlModel.Layer);
            }
            else if (MapControlModel?.Layer?.IsPersonalRoute == true)
            {
                await OpenLayer(MapControlModel.Layer);
            }
        }

        /// <summary>
        /// Re-inits the map with the first result only when results exist, and refreshes the map in
        /// every case.
        /// </summary>
        private async Task RefreshMap()
        {
            if (SearchListControl.Layers != null && SearchListControl.Layers.Any())
                await MapControlModel.InitLayer(SearchListControl.Layers.FirstOrDefault());
            await MapControlModel.MapOnAppearing();
        }

        /// <summary>
        /// Regular layers open LayerDetailViewModel, flagged with whether a local copy exists.
        /// Personal routes are mapped field by field onto a Route for RouteDetailViewModel; for
        /// example, DurationMilliseconds 90000 becomes a 1.5 minute Duration. On Android the list
        /// index is then sent, which is -1 when the layer is not in the list.
        /// </summary>
        private async Task OpenDetailayer(Layer layer)
        {
            MapSharedBindable.IsBusyBlock = true;
            try
            {
                if (!layer.IsPersonalRoute)
                {
                    Analytics.TrackEvent("Open Layer Detail", new Dictionary<string, string>
                    {
                        {"Id", layer.Id},
                        {"Name", layer.Name},
                        {"DeviceId", CoreInit.InstallId}
                    });
                    var vm = await CoreInit.Container.ResolveAsync<LayerDetailViewModel>();
                    vm.Layer = layer;
                    vm.LayerDownloaded = (await _offlineLogic.GetLocalLayer(layer)) != null;

                    var page = await ViewFactory.Instance.CreatePageAsync(vm);
                    await Navigation.PushModalAsync(page);
                    MapSharedBindable.IsBusyBlock = false;
                }
                else
                {
                    Analytics.TrackEvent("Open Route Detail", new Dictionary<string, string>
                    {
                        {"Id", layer.Id},
                        {"Name", layer.Name},
                        {"DeviceId", CoreInit.InstallId}
                    });
                    var vm = await CoreInit.Container.ResolveAsync<RouteDetailViewModel>();
                    
                    var mappedRoute = new PersonalRoute.Route
                    {
                        Id = layer.Id,
                        Updated = layer.Updated,
                        Description = layer.Description,
                        ShortDescription = layer.ShortDescription,
                        ImageUrl = layer.ImageUrl,
                        Published = layer.Published,
                        Name = layer.Name,
                        UserId = layer.UserId,
                        EncodedData = layer.EncodedRouteData,
                        RouteLengthMeters = layer.RouteLengthMeters,
                        RouteNodePois = layer.RouteNodePois,
                        RouteType = layer.RouteType,
                        Duration = TimeSpan.FromMilliseconds(layer.DurationMilliseconds)
                    };
                    vm.Route = mappedRoute;

                    var page = await ViewFactory.Instance.CreatePageAsync(vm);
                    await Navigation.PushModalAsync(page);
                    MapSharedBindable.IsBusyBlock = false;
                }

                if (Device.RuntimePlatform == Device.Android)
                {
                    var index = SearchListControl.Layers?.IndexOf(layer);
                    MessagingCenter.Send(this, "ScrollPageLayersListAndroid", index);
                }
            }
            catch (LogicException ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "LayerId", layer?.Id }
                });
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
            }
            finally
            {
                MapSharedBindable.IsBusyBlock = false;
            }
        }

        /// <summary>
        /// Resets the carousel index to -1 and centres the map on the search position. The radius
        /// is Range divided by 1.5, capped at 50 km. For example, Range 30 gives 20 km, and Range
        /// 90 gives 60, which is capped to 50.
        /// </summary>
        private void MapMoveOverViewPoint()
        {
            MapControlModel.CarouselIndexLayer = -1;
            if (LayerSearchModel != null && LayerSearchModel.Where != null)
                MoveToRegionRequest.MoveToRegion(
                    Xamarin.Forms.GoogleMaps.MapSpan.FromCenterAndRadius(
                        new Xamarin.Forms.GoogleMaps.Position(LayerSearchModel.Where.Latitude,
                            LayerSearchModel.Where.Longitude),
                        Xamarin.Forms.GoogleMaps.Distance.FromKilometers(LayerSearchModel.Range / 1.5 > 50 ? 50 : LayerSearchModel.Range / 1.5)));
        }

        /// <summary>
        /// Restarts the last active layer and then opens the POI with the given id. When no POI
        /// matches, it returns early and the pending POI is not reset.
        /// </summary>
        private async Task OpenNotificationPoi(string poiIdToOpen)
        {
            await RestartLayer();

            var poi = MapControlModel.PoiBindables.FirstOrDefault(p => p.Id == poiIdToOpen);
            if (poi == null) return;

            MapControlModel.OpenPoi(poi);
            SessionManager.ResetPoiToOpenAfterNotification();
        }

        /// <summary>
        /// Returns a copy of place so the picker can edit it without changing Place. A null place
        /// throws an ArgumentException.
        /// </summary>
        private PlaceBindable ClonePlaceBindable(PlaceBindable place)
        {
            if (place == null)
                throw new ArgumentException("Value cannot be null.", nameof(place));

            return new PlaceBindable
            {
                Id = place.Id,
                Name = place.Name,
                Latitude = place.Latitude,
                Longitude = place.Longitude,
                Radius = place.Radius
            };
        }

        /// <summary>
        /// Compares coordinates only, with exact equality. Null against null counts as the same,
        /// while null against a place does not.
        /// </summary>
        private bool IsSameLocation(PlaceBindable firstPlace, PlaceBindable secondPlace)
        {
            return firstPlace?.Latitude == secondPlace?.Latitude && firstPlace?.Longitude == secondPlace?.Longitude;
        }

    }
}
