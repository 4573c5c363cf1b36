/*
 * Drives the map screen for one layer at a time. InitLayer decides whether an incoming layer needs
 * a rebuild, and InitPins then turns its POIs into pins and PoiBindables, adds route nodes,
 * direction arrows, route polylines and a finish flag, and fits the camera. Pin taps and carousel
 * swipes meet in SelectPin, which swaps pin icons, draws the radius circle and keeps CarouselIndex
 * in step, using _switching and _selectedPin as shared guard state. Geolocator position events
 * feed UpdatePosition, which moves the camera and, after every 10 metres travelled, refreshes open
 * states, auto-opens the closest POI and redraws the route. POI pages open through OpenPages under
 * the IsBusyBlock guard, and a one-minute timer refreshes availability icons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Com.OneSignal;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Theme;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using LayersAppV3.Core.ViewModels.PersonalRoutes;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.PersonalRoute;
using LayersDTO.Templating;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Xamarin.Forms.Internals;
using Position = Xamarin.Forms.GoogleMaps.Position;
using Location = Xamarin.Essentials.Location;
using Route = LayersDTO.PersonalRoute.Route;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace LayersAppV3.Core.ViewModels.MapSubModels
{
    /// <summary>
    /// Builds on MapBindables, which provides the bound state this class fills, such as Polylines,
    /// PoiBindables, SelectedPoi, QuizSettings, ShowRoute and VisibleRegion.
    /// </summary>
    public class MapControlModel: Bindables.MapBindables
    {
        /// <summary>
        /// Every camera animation in this class goes through this request object: fitting bounds,
        /// centring on a pin, following the user and turning with the compass.
        /// </summary>
        public AnimateCameraRequest AnimateCameraRequest { get; } = new AnimateCameraRequest();

        /// <summary>
        /// Only InitLayer replaces it, but InitPins (for games) and DrawNearbyPois still change its
        /// Pois list in place.
        /// </summary>
        public Layer Layer
        {
            get => layer;
            private set => this.SetPropertyValue(ref layer, value, nameof(Layer));
        }

        /// <summary>
        /// Holds POI pins together with route-node pins, direction arrows and the finish flag, so a
        /// POI's pin is found by matching Tag to the POI id rather than by its place in the list.
        /// </summary>
        public ObservableCollection<Pin> Pins { get; set; }

        /// <summary>
        /// Holds the radius circle of the selected POI; ClearSelection empties it before each new
        /// selection.
        /// </summary>
        public ObservableCollection<Circle> Circles { get; set; }

        /// <summary>
        /// Must be set by the owner before any command that opens a page runs, because the
        /// navigation calls use it directly.
        /// </summary>
        public IViewModelNavigation Navigation { get; set; }

        public IAsyncDelegateCommand MoreInfoCommand { get; set; }

        public IAsyncDelegateCommand<Bindables.PoiBindable> OpenPagesCommand { get; set; }

        public IAsyncDelegateCommand<Layer> OpenLayerCommand { get; set; }

        public IAsyncDelegateCommand NewMessageCommand { get; set; }

        /// <summary>
        /// Reopens the layer carousel by deactivating the current layer through
        /// ActivateCurrentLayer(false).
        /// </summary>
        public ICommand CarouselLayersTappedCommand { get; set; }

        public MoveToRegionRequest MoveToRegionRequest { get; }

        public MapType CurrentMapType
        {
            get => _currentMapType;
            set => this.SetPropertyValue(ref _currentMapType, value, nameof(CurrentMapType));
        }

        public Bindables.MapSharedBindable MapSharedBindable { get; set; }

        public LayerSearchModel LayerSearchModel { get; set; }

        public Func<int, Task> LayerScrollTo { get; set; }

        /// <summary>
        /// SelectPin calls this with the carousel index when withCarousel is true; it is invoked
        /// directly, so the view must assign it before pins can be tapped.
        /// </summary>
        public Action<int> ScrollTo { get; set; }

        /// <summary>
        /// Defaults to true, so the layer carousel shows until a layer is activated; SelectPoi and
        /// SelectFirstPin skip POI selection while it is on.
        /// </summary>
        public bool CarouselLayersActive
        {
            get => carouselLayersActive;
            set
            {
                // Turning the layer carousel off reveals the route; turning it on clears the
                // current game code.
                if (!value) MainThread.InvokeOnMainThreadAsync(async () => await ShowRouteAnimation());
                else _settings.GameCode = "";
                this.SetPropertyValue(ref carouselLayersActive, value, nameof(CarouselLayersActive));
            }
        }

        /// <summary>
        /// A fresh command is built on every read. A tap while the layer carousel is open first
        /// activates the layer, then selects the tapped pin with a camera move and a carousel
        /// scroll, unless a pin switch is already running.
        /// </summary>
        public Command<PinClickedEventArgs> PinClickedCommand => new Command<PinClickedEventArgs>(async args =>
        {
            if (CarouselLayersActive) await ActivateCurrentLayer(true);
            if (!_switching) await SelectPin(args.Pin, false, true);
            Analytics.TrackEvent("Poi manuel selected on map", new Dictionary<string, string> { { "Poi ID", args.Pin.Tag.ToString() }, { "DeviceId", CoreInit.InstallId } });
        });

        public Command<Bindables.PoiBindable> GoogleMapsToPoiCommand => new Command<Bindables.PoiBindable>(async poiBindable =>
        {
            // The decimal separator is forced to a dot so the coordinates stay valid in locales
            // that write a comma.
            var latitude = poiBindable.Position.Latitude.ToString().Replace(',', '.');
            var longitude = poiBindable.Position.Longitude.ToString().Replace(',', '.');
            // Builds a platform navigation link: Apple Maps directions on iOS and a Google
            // navigation intent on Android; e.g. latitude 52.1 and longitude 5.3 give
            // google.navigation:q=52.1,5.3.
            var launchUrl = Device.RuntimePlatform switch
            {
                "iOS" => "http://maps.apple.com/?daddr=" + latitude + "," + longitude,
                "Android" => "google.navigation:q=" + latitude + "," + longitude,
                _ => null
            };
            // Platforms other than iOS and Android have no navigation link, so nothing is opened.
            if (launchUrl == null) return;

            try
            {
                await Launcher.OpenAsync(launchUrl);
            }
            catch (Exception ex)
            {
                // A failed launch is reported with the POI id and the link, and the user sees a
                // translated error dialog instead.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "PoiId", poiBindable?.Id }, { "LaunchUrl", launchUrl } });
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
            }
        });

        /// <summary>
        /// Holds the carousel's current item index; PoiSelectionChangedCommand copies it into
        /// CarouselIndex, which starts the actual selection.
        /// </summary>
        public int CarouselSelectedPoi
        {
            get => _carouselSelectedPoi;
            set => this.SetPropertyValue(ref _carouselSelectedPoi, value, nameof(CarouselSelectedPoi));
        }

        /// <summary>
        /// Rebuilt on every read, so each use in the CarouselIndex setter gets a new command
        /// wrapping SelectPoi.
        /// </summary>
        public AsyncDelegateCommand PoiSelectedCommand => new AsyncDelegateCommand(SelectPoi);

        /// <summary>
        /// The event arguments are ignored; only the copy into CarouselIndex matters, because its
        /// setter triggers SelectPoi.
        /// </summary>
        public Command<PinClickedEventArgs> PoiSelectionChangedCommand => new Command<PinClickedEventArgs>(args => CarouselIndex = CarouselSelectedPoi);

        /// <summary>
        /// Written here by PoiSelectionChangedCommand and by SelectPin; SelectPoi's own guards
        /// decide whether a write turns into a new pin selection.
        /// </summary>
        public int CarouselIndex
        {
            get => carouselIndex;
            set
            {
                this.SetPropertyValue(ref carouselIndex, value, nameof(CarouselIndex));
                if (PoiSelectedCommand.CanExecute(null))
                {
                    // The selection is started without being awaited, so the setter returns before
                    // the pin and camera have changed.
                    PoiSelectedCommand.ExecuteAsync(null).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Turning following on checks the GPS signal and starts the location manager's updates;
        /// turning it off resets the signal check and stops them. The backing field is written
        /// last, after the follow command has been started.
        /// </summary>
        public bool IsFollowingUser
        {
            get => isFollowingUser;
            set
            {
                // Starting or stopping location updates is done only on a real change, avoiding
                // duplicate analytics and restarts.
                if (value == IsFollowingUser) return;
                if (value)
                {
                    GpsHelper.VerifyGpsSignal(_userPosition);
                    Analytics.TrackEvent("Start foreground", new Dictionary<string, string> { { "DeviceId", CoreInit.InstallId } });
                    _locationManager.StartLocationUpdates();
                }
                else
                {
                    GpsHelper.ResetCurrentGpsSignal();
                    Analytics.TrackEvent("Stop foreground", new Dictionary<string, string> { { "DeviceId", CoreInit.InstallId } });
                    _locationManager.StopLocationUpdates();
                }

                if (IsFollowingUserCommand.CanExecute(value))
                {
                    // On Android the follow command runs off the UI thread; faults are reported
                    // through CrashTask instead of being lost.
                    if (Device.RuntimePlatform == "Android")
                        Task.Run(() => IsFollowingUserCommand.Execute(value)).ContinueWith(CrashTask, TaskContinuationOptions.OnlyOnFaulted);
                    else
                        IsFollowingUserCommand.Execute(value);
                }

                this.SetPropertyValue(ref isFollowingUser, value, nameof(IsFollowingUser));
            }
        }

        /// <summary>
        /// Also rebuilt on every read. With false it only stops the compass; with true it may ask
        /// about automatic opening, estimates the follow zoom from the visible region, centres on
        /// the user and, outside Android, starts the compass.
        /// </summary>
        public Command<bool> IsFollowingUserCommand => new Command<bool>(async value =>
        {
            // The first time following starts with no stored choice, the user is asked about
            // automatic POI opening.
            if (value && !_settings.AutomaticPoiOpening.HasValue) await RequestAutomaticPoiOpening();
            // The popup from RequestAutomaticPoiOpening is shown without waiting for an answer, so
            // the steps below run straight away.
            if (!value)
            {
                try
                {
                    // Any error from stopping the compass is ignored.
                    Compass.Stop();
                }
                catch
                {
                }
                return;
            }

            if (VisibleRegion != null)
            {
                var latLng = (VisibleRegion.LatitudeDegrees + VisibleRegion.LongitudeDegrees) / 2;
                // Estimates zoom from half the sum of the visible span in latitude and longitude
                // degrees; e.g. a span of 0.04 and 0.05 gives 0.045, 360/0.045 = 8000, log2 ≈
                // 12.97, floor 12, plus 2 = 14. A zero span divides to infinity and falls back to
                // the recommended zoom.
                var zoom = Math.Floor(Math.Log(360 / latLng, 2)) + 2;
                // _maxZoom (13) is the lower bound and _minZoom (19) the upper one, so the
                // estimate is kept only when it lies in 13..19; anything else uses
                // _recommendedZoom.
                if (zoom >= _maxZoom && zoom <= _minZoom) _currentZoomLevel = (int)zoom;
                else _currentZoomLevel = _recommendedZoom;
            }

            // Heading 0 points the camera north at the start; on Android later headings arrive
            // through UpdatePosition.
            FollowPosition(_userPosition, 0);
            // Android follows heading through FollowPosition, so the compass is started only on
            // other platforms.
            if (Device.RuntimePlatform.Equals("Android")) return;

            try
            {
                // Starts UI-speed readings with the low-pass filter on; on iOS each reading
                // reaches Compass_ReadingChanged, which turns the camera.
                Compass.Start(SensorSpeed.UI, true);
            }
            catch (FeatureNotSupportedException)
            {
                await _dialogs.ShowDialog("Niet ondersteund", "Een compas wordt niet ondersteund op dit device.", null, "OK");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        });

        public bool GpsNotEnabled
        {
            get => _gpsNotEnabled;
            set => this.SetPropertyValue(ref _gpsNotEnabled, value, nameof(GpsNotEnabled));
        }

        /// <summary>
        /// Platform location service taken from DependencyService as a global instance;
        /// IsFollowingUser starts and stops its foreground updates.
        /// </summary>
        private readonly ILocationManager _locationManager = DependencyService.Get<ILocationManager>(DependencyFetchTarget.GlobalInstance);
        /// <summary>
        /// Ids of POIs already passed to OpenPoi, checked by OpenClosestPoiIfAvailable.
        /// </summary>
        private readonly List<string> _openedPoiIds = new List<string>();
        private readonly Plugin.Permissions.Abstractions.IPermissions _permissions;
        private readonly IOfflineLogic _offlineLogic;
        private readonly ILayersLogic _layerLogic;
        private readonly IAnswerLogic _answerLogic;
        private readonly RouteLogic _routeLogic;
        private readonly Localization.ITranslator _translator;
        private readonly IAppSettings _settings;
        private readonly Dialogs.IDialogs _dialogs;
        private readonly Action _closeNavigation;
        private readonly SelneNor.Core.Auth.IAuthManager _authManager;
        private readonly IPoiAvailabilityLogic _poiAvailabilityLogic;
        /// <summary>
        /// Zoom used when following the user and when turning with the compass; starts at 15 and is
        /// recomputed each time following is switched on.
        /// </summary>
        private int _currentZoomLevel = 15;
        private int _minZoom = 19;
        private int _maxZoom = 13;
        private int _recommendedZoom = 15;
        /// <summary>
        /// Pin currently drawn with the selected icon, or null; ClearSelection restores its icon
        /// and resets it.
        /// </summary>
        private Pin _selectedPin;
        /// <summary>
        /// Latest known user position, null until the first update or last-known lookup; written by
        /// position events, SetPoiDistances, MapOnAppearing and the compass handler's background
        /// task.
        /// </summary>
        private Plugin.Geolocator.Abstractions.Position _userPosition;
        /// <summary>
        /// True while SelectPin resets the old selection; SelectPoi and PinClickedCommand skip
        /// their work while it is set.
        /// </summary>
        private bool _switching;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private bool carouselLayersActive = true;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the refresh
        /// hands its UI changes to the main thread.
        /// </summary>
        private readonly System.Timers.Timer _refreshPoiAvailabilityTimer;
        /// <summary>
        /// Id of the layer the camera was last fitted to, so InitPins fits each layer's bounds only
        /// once.
        /// </summary>
        private string _zoomedLayerId;
        private Layer layer;
        private MapType _currentMapType;
        private int _carouselSelectedPoi;
        private int carouselIndex;
        private bool isFollowingUser;
        private bool _gpsNotEnabled;
        /// <summary>
        /// Metres moved since UpdatePosition last did its full work; compared against a 10-metre
        /// threshold.
        /// </summary>
        private double _distanceTraveled;
        /// <summary>
        /// Set while InitLayer runs; on iOS new calls poll it every 100 ms before starting.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// Stores the injected services, resolves the layer logic from the container, builds the
        /// route logic, empty collections and commands, subscribes to geolocator position changes
        /// and, on iOS only, compass readings, and prepares the availability timer without starting
        /// it; SetupPoiAvailability starts it.
        /// </summary>
        public MapControlModel(
            Plugin.Permissions.Abstractions.IPermissions permissions,
            Localization.ITranslator translator,
            Dialogs.IDialogs dialogs,
            ILocalDataContext localDataContext,
            IServiceDataContext serviceDataContext,
            IAppSettings settings,
            Bindables.MapSharedBindable mapSharedBindable,
            Action closeNavigation,
            LayerSearchModel layerSearchModel,
            MoveToRegionRequest moveToRegionRequest,
            IAsyncDelegateCommand<Layer> openLayerCommand,
            IPoiAvailabilityLogic poiAvailabilityLogic,
            IAnswerLogic answerLogic,
            IOfflineLogic offlineLogic,
            SelneNor.Core.Auth.IAuthManager authManager)
        {
            _permissions = permissions;
            _translator = translator;
            _dialogs = dialogs;
            _settings = settings;
            _closeNavigation = closeNavigation;
            _poiAvailabilityLogic = poiAvailabilityLogic;
            _answerLogic = answerLogic;
            _authManager = authManager;
            OpenLayerCommand = openLayerCommand;
            LayerSearchModel = layerSearchModel;
            MoveToRegionRequest = moveToRegionRequest;
            _offlineLogic = offlineLogic;
            // Unlike the other services, the layer logic comes straight from the container rather
            // than from a parameter.
            _layerLogic = CoreInit.Container.Resolve<ILayersLogic>();
            _routeLogic = new RouteLogic(translator, localDataContext, serviceDataContext);

            _translator = translator;
            MapSharedBindable = mapSharedBindable;
            Polylines = new ObservableCollection<Polyline>();
            PoiBindables = new Helpers.ObservableRangeCollection<Bindables.PoiBindable>();
            Pins = new ObservableCollection<Pin>();
            Circles = new ObservableCollection<Circle>();
            MoreInfoCommand = new AsyncDelegateCommand(GoToDetail);
            OpenPagesCommand = new AsyncDelegateCommand<Bindables.PoiBindable>(OpenPages);
            NewMessageCommand = new AsyncDelegateCommand(NewMessage);
            CarouselLayersTappedCommand = new Command(async () => await ActivateCurrentLayer(false));
            // Only iOS reacts to compass readings; Android turns the camera through FollowPosition
            // instead.
            if (Device.RuntimePlatform.Equals("iOS")) Compass.ReadingChanged += Compass_ReadingChanged;
            CrossGeolocator.Current.PositionChanged += PositionChanged;
            _refreshPoiAvailabilityTimer = new System.Timers.Timer();
            _refreshPoiAvailabilityTimer.Elapsed += RefreshPoiAvailabilityElapsedTimer;
            // 60000 ms gives one refresh per minute once the timer is started.
            _refreshPoiAvailabilityTimer.Interval = 60000;
            CurrentMapType = MapHelper.GetMapType(_settings);

            // Prepares the GPS signal check and the error manager with the dialog and translation
            // services before IsFollowingUser can call GpsHelper.VerifyGpsSignal.
            GpsHelper.InitGpsSignalStrengthCheck(_dialogs, _translator);
            ErrorManager.Init(_dialogs, _translator);
        }

        /// <summary>
        /// Keeps the current layer and its pins when the incoming one is the same layer and brings
        /// nothing new; otherwise stores it and rebuilds the map through InitPins.
        /// </summary>
        public async Task InitLayer(Layer newLayer)
        {
            // Only iOS waits for a running initialisation to finish; elsewhere calls may overlap.
            if (Device.RuntimePlatform == "iOS")
            {
                while (_initializing)
                {
                    await Task.Delay(100);
                }
            }

            // A null layer returns before the flag is set, so it never blocks later calls.
            if (newLayer == null) return;
            _initializing = true;

            // Pins are rebuilt only for a different layer, a lazy layer replaced by a full one, or
            // a layer whose POIs gain templates; otherwise the same layer is left as is.
            if (
                Layer == null ||
                Layer.Id != newLayer.Id ||
                (Layer.IsLazy() &&
                 !newLayer.IsLazy()) ||
                (Layer.Pois.All(c => c.Templates == null)
                 && newLayer.Pois.Any(c => c.TemplateCount > 0))
            )
            {
                Layer = newLayer;

                try
                {
                    // Errors while building pins are reported with the layer id and name but not
                    // rethrown, so the flag below is still cleared.
                    await InitPins();
                }
                catch (Exception ex)
                {
                    var additionalData = new Dictionary<string, string>
                    {
                        { "LayerId", Layer?.Id },
                        { "LayerName", Layer?.Name }
                    };
                    Crashes.TrackError(ex, additionalData);
                }
            }

            _initializing = false;
        }

        /// <summary>
        /// Builds the automatic-opening page off the UI thread and shows it as a popup on the main
        /// thread, returning as soon as the popup is queued.
        /// </summary>
        private async Task RequestAutomaticPoiOpening()
        {
            var vm = (AutomaticOpenViewModel)CoreInit.Container.Resolve(typeof(AutomaticOpenViewModel));
            var page = await Task.Run(() => ViewFactory.Instance.CreatePage(vm));
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<IPopUpPageService>().InitPopUpPage(page);
                DependencyService.Get<IPopUpPageService>().ShowPopUpPage();
            });
        }

        /// <summary>
        /// Resets the selection, quiz state, availability timer, following and route, then rebuilds
        /// everything shown for Layer. Order matters: the old selection is cleared while the old
        /// bindables still exist, and SetPoiDistances runs only once the new bindables are in
        /// place.
        /// </summary>
        public async Task InitPins()
        {
            // Runs before the pins and bindables are cleared so the previously selected pin can
            // still be matched to its bindable.
            await ClearSelection();
            // A new quiz state for each rebuild; SetGameProgress and the game route read it.
            QuizSettings = new Bindables.QuizBindable();
            SetupPoiAvailability();
            // Setting this to false stops location updates if the user was being followed.
            IsFollowingUser = false;
            ShowRoute = false;

            Pins?.Clear();
            PoiBindables?.Clear();
            UseAnimation = true;
            SelectedPoi = null;
            _selectedPin = null;

            // CUSTOM PIN AND POI ON MAP (layer)
            if (Layer == null) return;

            // Outside the game-progress branch AR layers get no POI pins here, and they never get
            // a route or finish flag; route nodes and arrows are still added.
            var isARLayer = ArHelper.IsArLayer(Layer);

            // A game whose POIs have no templates yet shows only its first POI, marked as the
            // starting question.
            if (Layer.IsGame && Layer.Pois != null && Layer.Pois.All(c => c.Templates == null))
            {
                // Trims the layer's own POI list to its first entry, so the change stays on the
                // Layer object.
                if (Layer.Pois.Count() > 1) Layer.Pois = Layer.Pois.Take(1);
                if (Layer.Pois?.Any() == true) // This is the start question for a Game
                    Layer.Pois.FirstOrDefault().PoiCategory = PoiAndLayerCategory.Question;

                if (Layer.IsPersonalRoute == false)
                {
                    PoiBindables.Clear();
                    if (!isARLayer)
                    {
                        // Assigns a new collection rather than filling the old one, then mirrors
                        // its content into SessionManager.CurrentPoiBindables.
                        PoiBindables = await MapHelper.ShowPinsOnMapReturnPoiBindables(Layer, Pins, OpenPagesCommand, QuizSettings);
                        SessionManager.CurrentPoiBindables.ReplaceRange(PoiBindables);
                    }
                }
            }
            else if (Layer.IsGame && Layer.Pois != null)
            {
                // Keeps an existing game code and only fills it with the layer id when none is
                // set.
                if (string.IsNullOrWhiteSpace(_settings.GameCode)) _settings.GameCode = Layer.Id;
                // Game progress and the game's pins come from SetGameProgress rather than from the
                // layer's POI list.
                await SetGameProgress();
            }
            else
            {
                if (Layer.IsPersonalRoute == false)
                {
                    PoiBindables.Clear();
                    if (!isARLayer)
                    {
                        PoiBindables = await MapHelper.ShowPinsOnMapReturnPoiBindables(Layer, Pins, OpenPagesCommand, QuizSettings);
                        SessionManager.CurrentPoiBindables.ReplaceRange(PoiBindables);
                    }
                }
            }

            // Route nodes
            if (Layer.RouteNodePois != null) await MapHelper.ShowRouteNodesOnMap(Pins, Layer.RouteNodePois);
            // Stays completed when arrows are off, so the later await costs nothing.
            var initDirectionsTask = Task.CompletedTask;
            // Direction arrows are loaded in the background and awaited after the route is drawn,
            // so both run in parallel.
            if (_settings.ShowArrows) initDirectionsTask = Task.Run(() => InitDirections());

            // Runs after the new bindables exist, so each gets its open state from the current
            // position.
            await SetPoiDistances();

            if (!isARLayer)
            {
                // Personal routes pass true, which also loads nearby POIs along their route.
                await AddRoute(Layer.IsPersonalRoute);
                await AddFinishFlag();
            }

            await initDirectionsTask;

            // Both lists must hold items; otherwise no pin is selected and the camera is not
            // fitted.
            if (PoiBindables.Any() && Pins.Any())
            {
                if (CarouselLayersActive == false)
                {
                    // With the layer already active, the first POI's pin is selected and centred
                    // on, and the carousel scrolled to it.
                    var firstPin = Pins.FirstOrDefault(c => c.Tag.Equals(PoiBindables?.FirstOrDefault()?.Id));
                    await SelectPin(firstPin, true, true);
                }

                // Zooms to fit all POIs only the first time a layer is shown, so returning to the
                // same layer keeps the user's camera.
                if (_zoomedLayerId != Layer.Id)
                {
                    // Bounds come from Layer.Pois, not from the pins, so route nodes and arrows do
                    // not widen the view.
                    var bounds = Bounds.FromPositions(Layer.Pois.Select(o => new Position(o.Position.Latitude, o.Position.Longitude)).ToList());
                    var padding = 120;
                    var mapCameraUpdate = CameraUpdateFactory.NewBounds(bounds, padding);
                    // A 1 ms duration makes the fit a jump rather than a visible animation.
                    await AnimateCameraRequest.AnimateCamera(mapCameraUpdate, TimeSpan.FromMilliseconds(1));
                    _zoomedLayerId = Layer.Id;
                }
            }
        }

        /// <summary>
        /// Adds direction-arrow pins one at a time as the helper yields them, each on the main
        /// thread because Pins is shown on the map.
        /// </summary>
        private async Task InitDirections()
        {
            await foreach (var poi in RouteArrowHelper.GetDirectionPoisAsync(Layer.Directions))
            {
                await MainThread.InvokeOnMainThreadAsync(() => Pins.Add(poi));
            }
        }

        /// <summary>
        /// Puts a finish flag at the end of the route, except for games and for loops whose first
        /// and last points are equal; e.g. a route from A to B gets a flag at B.
        /// </summary>
        private async Task AddFinishFlag()
        {
            if (!Polylines.Any()) return;

            var firstPosition = Polylines.First().Positions.First();
            var lastPosition = Polylines.Last().Positions.Last();
            var samePosition = MapHelper.PositionsAreEqual(firstPosition, lastPosition);


            if (!Layer.IsGame && !samePosition)
            {
                var position = new Location(lastPosition.Latitude, lastPosition.Longitude);
                await MapHelper.DrawFinishFlagOnMap(Pins, position.Latitude, position.Longitude, Colors.ROUTE_STROKE);
            }
        }

        /// <summary>
        /// Asks for the location permission when needed, keeps a user position if one can be had
        /// and lets every bindable recompute whether it can be opened. Any exception is reported
        /// and swallowed.
        /// </summary>
        public async Task SetPoiDistances()
        {
            try
            {
                var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    var newStatus = await _permissions.RequestPermissionsAsync(Permission.Location);
                }

                // The status is read again after the request, so only the resulting permission
                // decides whether a location is fetched.
                status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
                if (status == PermissionStatus.Granted)
                {
                    // Keeps a position already received from updates and only falls back to the
                    // last known location when none exists.
                    _userPosition ??= await CrossGeolocator.Current.GetLastKnownLocationAsync();
                }

                // Runs even without a permission; CanOpenPoi then receives the possibly null
                // position.
                PoiBindables?.ForEach(c => c.CanOpenPoi(_userPosition, _translator));
            } catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs whenever the map appears: reloads style and map type from settings, refreshes the
        /// GPS flag and game progress, starts position listening when allowed and recomputes POI
        /// open states.
        /// </summary>
        public async Task MapOnAppearing()
        {
            CurrentMapStyle = MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly, _settings);
            CurrentMapType = MapHelper.GetMapType(_settings);

            // True when device location services are off, regardless of the app's permission.
            GpsNotEnabled = !CrossGeolocator.Current.IsGeolocationEnabled;

            // Game progress is reloaded only for an active game whose POIs already hold templates.
            if (Layer != null && Layer.IsGame && Layer.Pois != null && Layer.Pois.Any(c => c.Templates != null) && !CarouselLayersActive)
            {
                await SetGameProgress();
            }

            var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
            // The user's dot is shown only with a granted location permission.
            ShowUserOnMap = status == PermissionStatus.Granted;

            // Android listens every 3 seconds or 2 metres, iOS every 15 seconds or 20 metres;
            // listening is not restarted if already running.
            if (status == PermissionStatus.Granted && !CrossGeolocator.Current.IsListening)
            {
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(3), 2, true);
                }
                else
                {
                    await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(15), 20, true);
                }
            }

            if (CrossGeolocator.Current.IsListening)
            {
                // Listening may have started earlier, so the fallback lookup runs whenever
                // listening is on and no position is known yet.
                _userPosition ??= await CrossGeolocator.Current.GetLastKnownLocationAsync();
            }

            await SetPoiDistances().ConfigureAwait(false);
        }
        /// <summary>
        /// Removes the radius circle and returns the selected pin to its unselected icon.
        /// </summary>
        public async Task ClearSelection()
        {
            Circles.Clear();

            // Nothing was selected, so only the radius circles needed clearing.
            if (_selectedPin == null) return;

            SelectedPoi = null;
            // With no bindables or no bindable for the pin's tag, the method returns with
            // _selectedPin still set; SelectPin overwrites it right after.
            if (PoiBindables?.Any() != true) return;
            var poi = PoiBindables?.FirstOrDefault(c => c.Id == _selectedPin.Tag?.ToString());
            if (poi == null) return;

            var service = DependencyService.Get<Controls.ISkiaPoi>();
            // Restores the unselected icon, keeping the current availability look.
            var iconStream = await service.GetPoi(poi.PoiCategory, false, poi.PoiAvailability);

            var icon = BitmapDescriptorFactory.FromStream(iconStream);
            _selectedPin.Icon = icon;
            _selectedPin = null;
        }

        #region Things to do

        /// <summary>
        /// Requires a logged-in user, asks which kind of personal message to create and opens the
        /// personal POI creation page for the current layer.
        /// </summary>
        private async Task NewMessage()
        {
            var isLoggedIn = await _authManager.IsLoggedIn();
            if (!isLoggedIn)
            {
                await _dialogs.ShowDialog(_translator.Get("NotLoggedIn"), _translator.Get("NotLoggedInPersonalMessage"));
                return;
            }

            var result = await _dialogs.ShowActionSheet(_translator.Get("TypePersonalMessage"), null, null, _translator.Get("AddLocation"), _translator.Get("AddAlert"));
            // A cancelled sheet gives an empty result; either named option leads to the same
            // creation page.
            if (string.IsNullOrEmpty(result)) return;

            //empty blocking screen
            MapSharedBindable.IsBusyBlock = true;

            var vm = await CoreInit.Container.ResolveAsync<CreatePersonalPoiViewModel>();
            
            vm.LayerTo = Layer;
            var page = await ViewFactory.Instance.CreatePageAsync(vm);
            await Navigation.PushModalAsync(page);
            MapSharedBindable.IsBusyBlock = false;
        }

        private void OpenClosestPoiIfAvailable(Plugin.Geolocator.Abstractions.Position userPosition)
        {
            var closestPoi = SessionManager.GetClosestPoi(userPosition);
            // Each POI is auto-opened at most once per model lifetime, because _openedPoiIds is
            // never cleared here.
            if (closestPoi == null || _openedPoiIds.Contains(closestPoi.Id)) return;
            OpenPoi(closestPoi);
        }

        /// <summary>
        /// The id stays recorded even when OpenPages then declines, for instance while busy or out
        /// of range, so that POI is not auto-opened again.
        /// </summary>
        public void OpenPoi(Bindables.PoiBindable poiBindable)
        {
            // The id is recorded before opening so a second position update arriving during the
            // open cannot queue the same POI again.
            _openedPoiIds.Add(poiBindable.Id);
            // We need to be onthe main thread for GetOpenVideoMessage
            MainThread.BeginInvokeOnMainThread(async () => await OpenPages(poiBindable));
        }

        /// <summary>
        /// Clears the old selection, finds the matching bindable, draws its radius circle, syncs
        /// the carousel index, vibrates outside Android, swaps in the selected icon and, with
        /// customMove, centres the camera over 200 ms.
        /// </summary>
        private async Task SelectPin(Pin pin, bool customMove = false, bool withCarousel = false)
        {
            // Tapping the already selected pin does nothing.
            if (_selectedPin == pin) return;

            // _switching blocks carousel-driven selection while the previous pin is being reset,
            // so setting CarouselIndex below does not start a second selection.
            _switching = true;
            await ClearSelection();

            _selectedPin = pin;

            // A null pin clears the selection; _switching is reset before returning.
            if (_selectedPin == null)
            {
                _switching = false;
                return;
            }
            SelectedPoi = PoiBindables.FirstOrDefault(c => c.Id == _selectedPin.Tag?.ToString());
            _switching = false;
            // Pins without a bindable, such as route nodes, arrows or the finish flag, stop here
            // after becoming _selectedPin, with no circle or icon change.
            if (SelectedPoi == null) return;
            Analytics.TrackEvent("Poi Selected", new Dictionary<string, string> { { "Poi ID", SelectedPoi.Id }, { "Title", SelectedPoi.Title }, { "DeviceId", CoreInit.InstallId } });
            // Refreshes whether the selected POI can be opened from the current position.
            if (_userPosition != null) SelectedPoi.CanOpenPoi(_userPosition, _translator);

            // Radius is in metres; e.g. 50 draws a 50-metre circle around the POI.
            if (SelectedPoi.Radius > 0)
            {
                var circle = new Circle()
                {
                    IsClickable = false,
                    Center = new Position(SelectedPoi.Position.Latitude, SelectedPoi.Position.Longitude),
                    StrokeColor = Xamarin.Forms.Color.FromHex(Colors.POI_STROKE),
                    StrokeWidth = 3,
                    FillColor = Xamarin.Forms.Color.FromHex(Colors.POI_FILL),
                    Radius = Distance.FromMeters(SelectedPoi.Radius)
                };
                Circles.Add(circle);
            }

            // Setting CarouselIndex runs PoiSelectedCommand, which returns early because
            // _switching is false only after a match and CarouselLayersActive or the same pin
            // stops it.
            CarouselIndex = PoiBindables.IndexOf(SelectedPoi);
            if (withCarousel) ScrollTo.Invoke(CarouselIndex);
            if (Device.RuntimePlatform != "Android") DependencyService.Get<Helpers.IHapticFeedBack>().VibrateMedium();
            // The selected icon is rendered off the UI thread and then assigned to the pin.
            var icon = await Task.Run(async () =>
             {
                 var service = DependencyService.Get<Controls.ISkiaPoi>();
                 var skiaPoiStream = await service.GetPoi(SelectedPoi.PoiCategory, true, SelectedPoi.PoiAvailability);
                 return BitmapDescriptorFactory.FromStream(skiaPoiStream);
             });
            pin.Icon = icon;

            if (customMove)
            {
                var timespan = TimeSpan.FromMilliseconds(200);
                var newPosition = CameraUpdateFactory.NewPosition(pin.Position);
                if (Device.RuntimePlatform == "Android") MainThread.BeginInvokeOnMainThread(() => AnimateCameraRequest.AnimateCamera(newPosition, timespan));
                else AnimateCameraRequest.AnimateCamera(newPosition, timespan);
                _switching = false;
            }
        }

        /// <summary>
        /// Handles a carousel swipe by selecting the pin for the POI at CarouselIndex and moving
        /// the camera to it, without scrolling the carousel again.
        /// </summary>
        private async Task SelectPoi()
        {
            // Guards an index outside the pin list and skips while the layer carousel is open or a
            // pin switch is in progress.
            if (Pins.Count <= CarouselIndex || CarouselIndex <= -1 || CarouselLayersActive || _switching) return;

            // Looks the pin up by the POI id at that index, because Pins also holds pins that are
            // not POIs.
            var selectedPin = Pins.FirstOrDefault(c => c.Tag.Equals(PoiBindables.ElementAtOrDefault(CarouselIndex).Id));
            await MainThread.InvokeOnMainThreadAsync(async () => await SelectPin(selectedPin, true));
            // Logged after the selection has completed.
            LogPoiSwipe();
        }

        /// <summary>
        /// Sends the swiped POI's id and title, read from PoiBindables at the current carousel
        /// index.
        /// </summary>
        private void LogPoiSwipe()
        {
            Analytics.TrackEvent("Poi Swipe",
                new Dictionary<string, string>
                {
                    { "DeviceId", CoreInit.InstallId },
                    { "Poi ID", PoiBindables[CarouselIndex].Id },
                    { "Title", PoiBindables[CarouselIndex].Title }
                });
        }

        /// <summary>
        /// Opens the detail page of the current layer, or the route detail page for a personal
        /// route, while blocking the map.
        /// </summary>
        private async Task GoToDetail()
        {
            // IsBusyBlock acts as a re-entry guard; every exit path below must reset it or the map
            // stays blocked.
            if (MapSharedBindable.IsBusyBlock) return;
            //empty blocking screen
            MapSharedBindable.IsBusyBlock = true;

            if (Layer == null)
            {
                MapSharedBindable.IsBusyBlock = false;
                return;
            }

            if (Layer.IsPersonalRoute == false)
            {
                var vm = (LayerDetailViewModel)CoreInit.Container.Resolve(typeof(LayerDetailViewModel));
                
                vm.Layer = Layer;

                // Tells the detail page whether the layer is stored offline.
                vm.LayerDownloaded = await _offlineLogic.GetLocalLayer(Layer) != null;
                await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            }
            else
            {
                Analytics.TrackEvent("Open Route Detail", new Dictionary<string, string> { { "Id", layer.Id }, { "Name", layer.Name }, { "DeviceId", CoreInit.InstallId } });
                var vm = (RouteDetailViewModel)CoreInit.Container.Resolve(typeof(RouteDetailViewModel));
                

                // Copies the layer's fields into a route object; duration is given in
                // milliseconds, e.g. 5,400,000 becomes 1.5 hours.
                var mappedRoute = new Route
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
                await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            }
            MapSharedBindable.IsBusyBlock = false;
        }

        /// <summary>
        /// An async void handler has no caller to see its errors, so every failure is reported
        /// here.
        /// </summary>
        private async void PositionChanged(object sender, PositionEventArgs e)
        {
            try
            {
                await UpdatePosition(e.Position);
            } catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Records the new fix, moves the camera when following and, once 10 metres have been
        /// travelled, does the heavier work: open states, auto-opening, heading follow and route
        /// redraw.
        /// </summary>
        private async Task UpdatePosition(Plugin.Geolocator.Abstractions.Position newPosition)
        {
            // Adds the distance in metres since the last fix; the first fix after start only sets
            // the position and adds nothing.
            if (_userPosition != null && newPosition != null) _distanceTraveled += GeolocatorUtils.CalculateDistance(newPosition, _userPosition, GeolocatorUtils.DistanceUnits.Kilometers) * 1000;
            _userPosition = newPosition;
            if (IsFollowingUser)
            {
                var position = new Position(_userPosition.Latitude, _userPosition.Longitude);
                var update = CameraUpdateFactory.NewPosition(position);
                // The animation is posted to the main thread and not awaited, so UpdatePosition
                // continues at once.
                MainThread.BeginInvokeOnMainThread(async () => await AnimateCameraRequest.AnimateCamera(update, TimeSpan.FromMilliseconds(500)));
            }

            // Below 10 metres travelled the camera still moves, but distances, auto-opening,
            // heading follow and route refresh wait; the counter resets only once the threshold is
            // crossed, so small moves accumulate.
            if (_distanceTraveled < 10) return;
            // E.g. moves of 4, 3 and 5 metres total 12 on the third fix, which crosses the
            // threshold and resets the counter.
            _distanceTraveled = 0;
            PoiBindables?.ForEach(c => c.CanOpenPoi(_userPosition, _translator));

            // A null setting means the user has not chosen yet, which also leaves auto-opening
            // off.
            if (IsFollowingUser && _settings.AutomaticPoiOpening == true)
                OpenClosestPoiIfAvailable(_userPosition);

            if (IsFollowingUser && !(_userPosition is null))
                FollowPosition(_userPosition, _userPosition?.Heading ?? 0);

            // Ordinary layers redraw their route on each such step because GetRoute takes the user
            // position; games and personal routes keep theirs.
            if (Layer != null && !Layer.IsGame && !Layer.IsPersonalRoute)
                await AddRoute(false);
        }

        /// <summary>
        /// Centres the camera on a position at the current zoom and the given bearing over 150 ms.
        /// </summary>
        private void FollowPosition(Plugin.Geolocator.Abstractions.Position e, double positionHeading)
        {
            // Disabled for ios for now as it's extremely buggy in the native libary and makes it unusable
            if (!Device.RuntimePlatform.Equals("Android")) return;
            try
            {
                var coordinate = new Position(e.Latitude, e.Longitude);
                var cameraPosition = new CameraPosition(coordinate, _currentZoomLevel, positionHeading);
                var moveToPosition = CameraUpdateFactory.NewCameraPosition(cameraPosition);
                var transitionTime = new TimeSpan(0, 0, 0, 0, 150);

                if (Device.RuntimePlatform == "Android") MainThread.BeginInvokeOnMainThread(() => AnimateCameraRequest.AnimateCamera(moveToPosition, transitionTime));
                else AnimateCameraRequest.AnimateCamera(moveToPosition, transitionTime);
            }
            catch (Exception ex)
            {
                // Reports the zoom and heading with the error; the heading uses the invariant
                // culture so the decimal point stays a dot.
                Dictionary<string, string> data = new Dictionary<string, string>
                {
                    {"currentZoomLevel:", _currentZoomLevel.ToString() },
                    {"positionHeading:", positionHeading.ToString(System.Globalization.CultureInfo.InvariantCulture) }
                };

                Crashes.TrackError(ex, data);
            }
        }

        /// <summary>
        /// AR and route-node POIs go to the AR view when the device supports it; other POIs open a
        /// page carousel from stored or downloaded templates. IsBusyBlock keeps a second open from
        /// starting until the page is pushed.
        /// </summary>
        private async Task OpenPages(Bindables.PoiBindable poi)
        {
            if (MapSharedBindable.IsBusyBlock) return;
            //empty blocking screen
            MapSharedBindable.IsBusyBlock = true;

            // POIs that cannot be opened yet, for instance when out of range, are ignored.
            if (!poi.OpenPossible)
            {
                MapSharedBindable.IsBusyBlock = false;
                return;
            }

            Analytics.TrackEvent("Open poi", new Dictionary<string, string> { { "Id", poi.Id }, { "Title", poi.Title }, { "DeviceId", CoreInit.InstallId } });
            if (poi.Type == PoiType.AR || poi.Type == PoiType.RouteNode)
            {
                if (!await ArHelper.HasArSupport(_dialogs, _translator))
                {
                    MapSharedBindable.IsBusyBlock = false;
                    return;
                }
                var vm = (ArViewModel)CoreInit.Container.Resolve(typeof(ArViewModel));
                
                vm.PoiBindable = poi;
                vm.Layer = Layer;
                await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            }
            else
            {
                // The carousel view model is resolved before it is known whether templates are
                // available.
                var vm = (PoiCarouselViewModel)CoreInit.Container.Resolve(typeof(PoiCarouselViewModel));

                // POIs that already hold templates open without a network request.
                if (poi.Templates != null) // Already downloaded
                {
                    await OpenDownloadedPages(poi, vm).ConfigureAwait(false);
                    return;
                }

                // Downloads only with auto-translate on, outside games and with internet;
                // otherwise nothing opens and the block is released.
                if (_settings.AutoTranslate == true && layer.IsGame != true && Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await DownloadAndOpenPages(poi, vm);
                }
                else
                {
                    MapSharedBindable.IsBusyBlock = false;
                }
            }
        }

        /// <summary>
        /// Downloads the POI's templates, numbers them, attaches the layer and pushes the carousel
        /// page on the main thread; a failed download is reported and only releases the block.
        /// </summary>
        private async Task DownloadAndOpenPages(Bindables.PoiBindable poi, PoiCarouselViewModel vm)
        {
            // New WP because of slow internet, or if pois are not already in our database
            try
            {
                vm.Templates = await _layerLogic.DownloadTemplates(poi.Id);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                MapSharedBindable.IsBusyBlock = false;
                return;
            }

            // Pages are numbered from 1 and each knows the total, e.g. three templates become 1/3,
            // 2/3, 3/3.
            vm.Templates.ForEach(c => c.Index = vm.Templates.IndexOf(c) + 1);
            vm.Templates.ForEach(c => c.TotalPages = vm.Templates.Count);

            // Templates get the layer only when one is set.
            if (Layer != null)
                vm.Templates.ForEach(c => c.Layer = Layer);

            var page = ViewFactory.Instance.CreatePage(vm);

            // The block is released only after the push completes.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushModalAsync(page);
                MapSharedBindable.IsBusyBlock = false;
            });
        }

        /// <summary>
        /// Numbers the templates the POI already holds the same way DownloadAndOpenPages does; any
        /// failure is reported with the layer id and template ids and then rethrown to OpenPages.
        /// </summary>
        private async Task OpenDownloadedPages(Bindables.PoiBindable poi, PoiCarouselViewModel vm)
        {
            try
            {
                await Task.Run(() =>
                {
                    // Copies the templates into a new list for the view model.
                    vm.Templates = poi.Templates.ToList();
                    vm.Templates.ForEach(c => c.Index = vm.Templates.IndexOf(c) + 1);
                    vm.Templates.ForEach(c => c.TotalPages = vm.Templates.Count());
                    if (Layer != null)
                        vm.Templates.ForEach(c => c.Layer = Layer);
                });

                var page = await ViewFactory.Instance.CreatePageAsync(vm);
                await Navigation.PushModalAsync(page);
                MapSharedBindable.IsBusyBlock = false;
            } catch (Exception ex)
            {
                var templateIds = vm.Templates?.Select(t => t.Id);
                // Template ids are joined with commas for the error report.
                var templateIdsSerialized = string.Join(",", templateIds ?? new List<string>());
                var additionalData = new Dictionary<string, string>
                {
                    { "LayerId", Layer?.Id },
                    { "TemplateIds", templateIdsSerialized }
                };
                Crashes.TrackError(ex, additionalData);
                throw;
            }
            
        }
        #endregion

        #region Routing
        /// <summary>
        /// Loads the route polylines for the layer kind and replaces Polylines with them; with
        /// drawNearbyPois it also loads nearby POIs along each drawn polyline.
        /// </summary>
        public async Task AddRoute(bool drawNearbyPois)
        {
            ObservableCollection<Polyline> routes;
            if (Layer.IsGame)
            {
                // A game's route depends on its quiz progress and on the POIs shown so far.
                routes = await MapHelper.GetRouteForGame(Layer.RouteJsonUrl, QuizSettings, PoiBindables);
            }
            else if (Layer.IsPersonalRoute)
            {
                routes = await MapHelper.GetRouteFromEncode(Layer.EncodedRouteData, Layer.RouteType);
            }
            else
            {
                routes = await MapHelper.GetRoute(Layer.RouteJsonUrl, _userPosition, CarouselLayersActive);
            }

            // Cleared even when loading returned null, so a failed load leaves no route on the
            // map.
            Polylines.Clear();

            if (routes != null)
            {
                foreach (var route in routes)
                {
                    // Polylines with fewer than two points cannot be drawn and are skipped.
                    if (route.Positions.Count <= 1) continue;
                    Polylines.Add(route);

                    if (drawNearbyPois)
                    {
                        // Cirlces etc need to be added on the main thread
                        await MainThread.InvokeOnMainThreadAsync(() => DrawNearbyPois(route));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the layer's POIs with those found near the route and redraws the pins from them
        /// on the main thread.
        /// </summary>
        private async Task DrawNearbyPois(Polyline route)
        {
            var positions = route.Positions.Select(p => p).ToList();
            var pois = await StartNearbyPoiRequests(positions).ConfigureAwait(false);
            // Nearby requests can return the same POI for several sample points; only the first of
            // each id is kept.
            pois = pois.GroupBy(p => p.Id).Select(p => p.First()).ToList();
            // Replaces the layer's POIs with the nearby results, so later pin rebuilds show these
            // instead of the original list.
            Layer.Pois = pois;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var bindables = await MapHelper.ShowPinsOnMapReturnPoiBindables(Layer, Pins, OpenPagesCommand, QuizSettings);
                // A null result keeps the previous bindables.
                if (bindables != null) PoiBindables.ReplaceRange(bindables);
            });
        }

        /// <summary>
        /// Samples the route at its first point and then about every kilometre, and asks the route
        /// logic for POIs near those samples. The part past each kilometre is dropped: segments of
        /// 0.4 km pass 1 km at 1.2 km on the third, which adds that point and resets to 0. AddRoute
        /// passes only polylines with at least two points, so positions[0] exists.
        /// </summary>
        private Task<List<Poi>> StartNearbyPoiRequests(IReadOnlyList<Position> positions)
        {
            double totalDistance = 0;
            var routePois = new List<LayersDTO.Position> { new LayersDTO.Position { Latitude = positions[0].Latitude, Longitude = positions[0].Longitude } };

            for (var i = 1; i < positions.Count; i++)
            {
                var currentPosition = positions[i];
                var previousPosition = positions[i - 1];

                var position = new Location(currentPosition.Latitude, currentPosition.Longitude);
                var previous = new Location(previousPosition.Latitude, previousPosition.Longitude);

                totalDistance = totalDistance + position.CalculateDistance(previous, DistanceUnits.Kilometers);

                // Only show every kilometer of a route.
                if (!(totalDistance > 1))
                {
                    continue;
                }

                totalDistance = 0;
                routePois.Add(new LayersDTO.Position { Latitude = currentPosition.Latitude, Longitude = currentPosition.Longitude });
            }

            return _routeLogic.GetNearbyPois(routePois);
        }

        /// <summary>
        /// Turns the camera to the compass's magnetic heading around the user at the current zoom;
        /// subscribed on iOS only.
        /// </summary>
        private void Compass_ReadingChanged(object sender, CompassChangedEventArgs e)
        {
            if (_userPosition != null)
            {
                var cameraPosition = new CameraPosition(
                    new Position(_userPosition.Latitude, _userPosition.Longitude),
                    _currentZoomLevel,
                    e.Reading.HeadingMagneticNorth
                );

                // Zero duration so the map turns with every compass reading without queued
                // animations.
                AnimateCameraRequest.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition), new TimeSpan(0, 0, 0, 0, 0));
            }
            else
            {
                // Without a position the camera is not turned; the last known location is fetched
                // in the background for later readings.
                Task.Run(async () =>
                {
                    var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
                    if (status == PermissionStatus.Granted) _userPosition = await CrossGeolocator.Current.GetLastKnownLocationAsync();
                });
            }
        }

        #endregion
        /// <summary>
        /// Sets ShowRoute when the layer carousel closes; both branches end with the route shown.
        /// </summary>
        private async Task ShowRouteAnimation()
        {
            if (Layer?.RouteJsonUrl != null)
            {
                // With a route to load, the route is shown after a one-second delay.
                await Task.Delay(1000);
                ShowRoute = true;
            }
            else
            {
                ShowRoute = true;
            }
        }

        /// <summary>
        /// Loads quiz progress and question categories, shows the score popup once the quiz is
        /// finished, adds the next game pins and selects the newest one. Only LogicException is
        /// caught; it is reported, shown to the user, and the method goes on.
        /// </summary>
        private async Task SetGameProgress()
        {
            try
            {
                await _answerLogic.GetQuizProgression(QuizSettings, Layer);
                await _answerLogic.SetPoiQuestionCategories(Layer);
            } catch (Exceptions.LogicException ex)
            {
                var additionalData = new Dictionary<string, string>
                {
                    { "LayerId", Layer?.Id }
                };
                Crashes.TrackError(ex, additionalData);
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }

            // The quiz counts as finished once progress reaches the number of POIs holding a
            // question template; the score popup is shown only once because Finished is set first.
            if (!QuizSettings.Finished && QuizSettings.Progresion >= Layer.Pois.Count(c => c.Templates.TemplatesHaveQuestionTemplate()))
            {
                QuizSettings.Finished = true;
                var vm = (PopUpViewModel)CoreInit.Container.Resolve(typeof(PopUpViewModel));
                vm.Points = QuizSettings.Points;
                var page = await ViewFactory.Instance.CreatePageAsync(vm);
                DependencyService.Get<IPopUpPageService>().InitPopUpPage(page);
                DependencyService.Get<IPopUpPageService>().ShowPopUpPage();
            }

            // AddGamePois receives the current bindables and returns the ones to add.
            var bindables = await MapHelper.AddGamePois(Layer, Pins, OpenPagesCommand, QuizSettings, PoiBindables);
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The new bindables are appended to the existing ones in a single range
                    // replacement.
                    var allBindables = PoiBindables.ToList();
                    allBindables.AddRange(bindables);
                    PoiBindables.ReplaceRange(allBindables);
                    // The game route is redrawn to match the new progress.
                    await AddRoute(false);
                    if (bindables.Any())
                    {
                        // Selects the newest pin, assumed to be the newly added game POI.
                        var lastPin = Pins.Last();
                        await SelectPin(lastPin, true, true);
                    }
                } catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            });
        }

        private void SetupPoiAvailability()
        {
            // Stopped first, so switching to a layer without availability data ends the refresh.
            _refreshPoiAvailabilityTimer.Stop();
            // The one-minute refresh timer runs only for layers where some POI has availability
            // data.
            if (Layer?.Pois?.Any(c => c.PoiAvailability != null) == true)
            {
                _refreshPoiAvailabilityTimer.Start();
            }
        }

        /// <summary>
        /// Skips the tick when no layer is loaded; otherwise starts the refresh on the thread pool
        /// without waiting.
        /// </summary>
        private void RefreshPoiAvailabilityElapsedTimer(object sender, ElapsedEventArgs e)
        {
            if (Layer == null) return;
            Task.Run(RefreshPoiAvailability);
        }

        /// <summary>
        /// Fetches availability for the layer and updates the bindables and pin icons whose
        /// traffic, seats or capacity changed. A LogicException is reported and leaves the list
        /// empty, which ends the refresh.
        /// </summary>
        private async Task RefreshPoiAvailability()
        {
            var poiAvailabiliyData = new List<PoiAvailability>();
            try
            {
                poiAvailabiliyData = await _poiAvailabilityLogic.GetPoiAvailability(Layer?.Id);
            }
            catch (Exceptions.LogicException ex)
            {
                Crashes.TrackError(ex);
            }
            if (poiAvailabiliyData == null || !poiAvailabiliyData.Any()) return;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                foreach (var poiAvailability in poiAvailabiliyData)
                {
                    var poiBindable = PoiBindables.FirstOrDefault(c => c.Id == poiAvailability.PoiId);
                    if (poiBindable == null) continue;

                    // POIs whose traffic, seats and capacity are unchanged keep their icon.
                    if (poiBindable.PoiAvailability?.Traffic == poiAvailability.Traffic
                        && poiBindable.PoiAvailability?.AvailableSeats == poiAvailability.AvailableSeats
                        && poiBindable.PoiAvailability?.Capacity == poiAvailability.Capacity) continue;

                    poiBindable.PoiAvailability = poiAvailability;

                    var pin = Pins.FirstOrDefault(c => c.Tag.Equals(poiBindable.Id));
                    // Stops the whole loop at the first POI without a pin, since pins are not on
                    // the map yet.
                    if (pin == null) break; // there are no pins yet so we don't need to refresh any icons

                    // The new icon keeps the selected look when this POI is the selected one.
                    var selected = SelectedPoi?.Id.Equals(poiBindable.Id) ?? false;
                    pin.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<Controls.ISkiaPoi>().GetPoi(poiBindable.PoiCategory, selected, poiBindable.PoiAvailability));
                }
            });
        }

        /// <summary>
        /// Continuation for faulted background tasks: reports the first inner exception of the
        /// task's aggregate exception together with the install id.
        /// </summary>
        private static void CrashTask(Task task)
        {
            if (!task.IsFaulted) return;
            var additionalData = new Dictionary<string, string>
            {
                { "DeviceId", CoreInit.InstallId }
            };
            Crashes.TrackError(task.Exception?.InnerException, additionalData);
        }

        /// <summary>
        /// With true the layer carousel closes, the POI carousel shows, the swipe view disappears,
        /// the pin at the carousel index may be reselected and iOS may ask for background location.
        /// With false the layer carousel returns and the swipe view closes.
        /// </summary>
        public async Task ActivateCurrentLayer(bool activate)
        {
            CarouselLayersActive = !activate;
            CarouselVisible = activate;
            // Remembers the active layer only while it is activated.
            _settings.LastActiveLayerId = activate ? Layer?.Id : null;
            if (activate)
            {
                CoreInit.LayersViewModelInstance.DisappearSwipeView();
                await SelectFirstPin();
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Asked only on iOS, when the user has not opted out and location is already
                    // authorized.
                    if (Device.RuntimePlatform == "iOS" && !_settings.DontAskAgainLocationAlways &&
                        SessionManager.LocationAuthorized)
                        await RequestLocationAlways();
                });
            }
            else
            {
                CoreInit.LayersViewModelInstance.CloseSwipeView();
            }
        }

        /// <summary>
        /// Reselects the pin at CarouselIndex without moving the camera or scrolling, and sets
        /// whether the screen stays on.
        /// </summary>
        private async Task SelectFirstPin()
        {
            var pins = Pins.ToList();
            var selectPinTask = Task.CompletedTask;
            // Reselects the pin at the carousel position only when the index lies within the pin
            // list.
            if (!CarouselLayersActive && pins.Count - 1 >= CarouselIndex && Pins.Any() == true)
            {
                var currentPin = pins.ElementAtOrDefault(CarouselIndex);
                if (currentPin != null) selectPinTask = MainThread.InvokeOnMainThreadAsync(async () => await SelectPin(currentPin));
            }

            // The screen stays on only when the setting is on and a layer is active.
            if (_settings.ScreenAlwaysOn) MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = !CarouselLayersActive);
            else MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = false);
            await selectPinTask;
        }

        /// <summary>
        /// The explanation is shown only while location access at all times is not yet authorized.
        /// </summary>
        private async Task RequestLocationAlways()
        {
            if (!SessionManager.LocationAlwaysAuthorized)
            {
                var result = await _dialogs.ShowDialog(
                    _translator.Get("LocationAlertNotAllowedTitle"),
                    _translator.Get("LocationAlwaysDescription2"),
                    _translator.Get("AllowLocation"),
                    _translator.Get("MaybeLater"));

                // A false answer, the second button, opens the system settings; a true one asks
                // whether to stop asking.
                if (!result)
                    await TryOpenSettingsAsync();
                else
                {
                    var dontAskAgain = await _dialogs.ShowDialog(
                    _translator.Get("AskAgainTitle"),
                    _translator.Get("AskAgainDescription"),
                    _translator.Get("Yes"),
                    _translator.Get("DontAskAgain"));

                    // Should not show this again
                    if (dontAskAgain)
                        _settings.DontAskAgainLocationAlways = true;
                }
            }
        }

        /// <summary>
        /// Opens the platform settings on the main thread, reporting any failure instead of
        /// throwing it.
        /// </summary>
        private static async Task TryOpenSettingsAsync()
        {
            try
            {
                await MainThread.InvokeOnMainThreadAsync(() => DependencyService.Get<IPlatformHelper>().OpenSettings());
            } catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
