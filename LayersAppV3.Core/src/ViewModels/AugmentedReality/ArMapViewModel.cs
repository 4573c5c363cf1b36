/*
 * Drives an AR game map: it rebuilds POI pins, the carousel and route lines from stored quiz
 * progress, tracks the user's GPS position and opens POI pages or the AR view on request.
 * OnAppearing loads progress into the QuizSettings instance that is also handed to the AR view,
 * then rebuilds the pins only on the first load or when progression changed. Pin taps, carousel
 * swipes and CarouselIndex changes all end in SelectPin, which the _switching flag and the
 * selected-pin check keep from running overlapping or repeated selections. Geolocator position
 * events feed UpdatePosition, which refreshes POI reachability and can follow the user or open the
 * nearest POI automatically.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Controls;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Resources;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Theme;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Xamarin.Forms.GoogleMaps.Extensions;
using Xamarin.Forms.Internals;
using Unity;
using Position = Xamarin.Forms.GoogleMaps.Position;
using GeolocatorPosition = Plugin.Geolocator.Abstractions.Position;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    public class ArMapViewModel : ArMapBaseViewModel
    {
        /// <summary>
        /// Last known device position, set by SetUserPosition, SetPoiDistances, the compass handler
        /// or each position event; it stays null until a location is known.
        /// </summary>
        private GeolocatorPosition _userPosition;
        /// <summary>
        /// True while SelectPin clears the previous selection; PinClickedCommand and SelectPoi skip
        /// starting a selection while it is set.
        /// </summary>
        private bool _switching;
        /// <summary>
        /// The pin currently shown with the selected icon, compared by reference in SelectPin so
        /// that reselecting the same pin does nothing.
        /// </summary>
        private Pin _selectedPin;
        /// <summary>
        /// Metres moved since the last POI refresh, summed across position events until it reaches
        /// the threshold in UpdatePosition.
        /// </summary>
        private double _distanceTraveled;

        /// <summary>
        /// Zoom used for the follow camera and compass rotation; IsFollowingUserCommand recomputes
        /// it from the visible region.
        /// </summary>
        private int _currentZoomLevel = 15;
        /// <summary>
        /// The accepted zoom range runs from _maxZoom (13) up to _minZoom (19); values outside it
        /// fall back to _recommendedZoom.
        /// </summary>
        private readonly int _minZoom = 19;
        private readonly int _maxZoom = 13;
        private readonly int _recommendedZoom = 15;

        private readonly IDialogs _dialogs;
        private readonly ILayersLogic _layersLogic;
        private readonly IPermissions _permissions;

        private readonly IAppSettings _settings;

        private readonly ITranslator _translator;
        private readonly IInventoryLogic _inventoryLogic;
        private readonly ILogBookLogic _logBookLogic;
        private readonly IAnswerLogic _answerLogic;
        private readonly ILocalDataContext _localDataContext;
        private readonly IArGameProgressionLogic _arGameProgressionLogic;
        private readonly ITransactionLogic _transactionLogic;
        private bool _isFollowingUser;

        /// <summary>
        /// Makes the first OnAppearing rebuild the pins and frame all of them, even when
        /// progression has not changed.
        /// </summary>
        private bool _firstLoad = true;

        private int _carouselIndex;
        /// <summary>
        /// POI ids already opened automatically, so each POI opens by proximity at most once for
        /// this view model.
        /// </summary>
        private readonly List<string> _openedPois = new List<string>();
        private QuizBindable _quizSettings;

        /// <summary>
        /// A new command is built on every access, so CanExecute and ExecuteAsync in the
        /// CarouselIndex setter act on separate instances.
        /// </summary>
        public AsyncDelegateCommand PoiSelectedCommand => new AsyncDelegateCommand(SelectPoi);

        public ICommand NavigateToInventoryCommand { get; set; }

        public ICommand NavigateToLogBookCommand { get; set; }

        public AnimateCameraRequest AnimateCameraRequest { get; } = new AnimateCameraRequest();

        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();

        /// <summary>
        /// Copies the carousel's current POI index into CarouselIndex, whose setter then starts the
        /// pin selection.
        /// </summary>
        public Command<PinClickedEventArgs> PoiSelectionChangedCommand => new Command<PinClickedEventArgs>(args => CarouselIndex = CarouselSelectedPoi);

        public bool IsFollowingUser
        {
            get => _isFollowingUser;
            // Changing the value runs IsFollowingUserCommand with the new value before the backing
            // field is stored. On Android the command runs on a pool thread and faults go to
            // CrashTask, so the setter does not wait for it.
            set
            {
                if (value == IsFollowingUser)
                {
                    return;
                }

                if (IsFollowingUserCommand.CanExecute(value))
                {
                    if (Device.RuntimePlatform == global::Xamarin.Forms.Device.Android)
                    {
                        Task.Run(() => IsFollowingUserCommand.Execute(value)).ContinueWith(CrashTask, TaskContinuationOptions.OnlyOnFaulted);
                    }
                    else
                    {
                        IsFollowingUserCommand.Execute(value);
                    }
                }

                SetPropertyValue(ref _isFollowingUser, value);
            }
        }

        public int CarouselIndex
        {
            get => _carouselIndex;
            set
            {
                // The selection command runs on every set, even when the index is unchanged. Its
                // task is not awaited, so the setter returns before the selection is finished.
                SetPropertyValue(ref _carouselIndex, value);

                if (PoiSelectedCommand.CanExecute(null))
                {
                    PoiSelectedCommand.ExecuteAsync(null).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Pin taps are ignored for selection while a switch is in progress, but the analytics
        /// event is tracked for every tap. SelectPin's task is discarded.
        /// </summary>
        public Command<PinClickedEventArgs> PinClickedCommand => new Command<PinClickedEventArgs>(args =>
        {
            if (!_switching)
                SelectPin(args.Pin, false, true);
            Analytics.TrackEvent("Poi manuel selected on map",
                new Dictionary<string, string> {
                    {"Poi ID", args.Pin.Tag.ToString()},
                    {"DeviceId",CoreInit.InstallId },
                    { "LayerId", Layer?.Id }
                }
            );
        });

        public QuizBindable QuizSettings
        {
            get => _quizSettings;
            set => SetPropertyValue(ref _quizSettings, value);
        }

        /// <summary>
        /// Receives its services through the constructor, sets up the collections and commands,
        /// then subscribes to compass readings on iOS only and to geolocator position changes on
        /// every platform.
        /// </summary>
        public ArMapViewModel(
            IDialogs dialogs,
            IPermissions permissions,
            ILayersLogic layersLogic,
            IAppSettings settings,
            ITranslator translator,
            IInventoryLogic inventoryLogic,
            ILogBookLogic logBookLogic,
            IAnswerLogic answerLogic,
            ILocalDataContext localDataContext,
            IArGameProgressionLogic arGameProgressionLogic, ITransactionLogic transactionLogic)
        {
            _dialogs = dialogs;
            _permissions = permissions;
            _layersLogic = layersLogic;
            _settings = settings;
            _translator = translator;
            _inventoryLogic = inventoryLogic;
            _logBookLogic = logBookLogic;
            _answerLogic = answerLogic;
            _localDataContext = localDataContext;
            _arGameProgressionLogic = arGameProgressionLogic;
            _transactionLogic = transactionLogic;
            InitProperties();
            InitCommand();

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                Compass.ReadingChanged += Compass_ReadingChanged;
            }

            CrossGeolocator.Current.PositionChanged += PositionChanged;
        }

        public override async Task OnAppearing()
        {
            // Progress is loaded only once; later calls keep the same instance, which the AR view
            // also updates.
            QuizSettings ??= await _arGameProgressionLogic.GetArProgression(Layer.Id);

            NewInventoryItem = await _inventoryLogic.AnyNewItem(Layer);

            NewLogBookItem = await _logBookLogic.AnyNewItem(Layer.Id);

            // finish game layer poi
            if (QuizSettings.Finished && !QuizSettings.ShowedFinsih)
            {
                var vm = (PopUpViewModel)CoreInit.Container.Resolve(typeof(PopUpViewModel));
                vm.Points = await _transactionLogic.GetCoins(Layer.Id);
                vm.BodyText = string.Format(_translator.Get("ArGameCompletedGame"), Layer.Name);
                DependencyService.Get<IPopUpPageService>().InitPopUpPage(ViewFactory.Instance.CreatePage(vm));
                DependencyService.Get<IPopUpPageService>().ShowPopUpPage();
                QuizSettings.ShowedFinsih = true;
            }

            // Returns whether the quiz progression changed. The route is redrawn on every
            // appearance, before the early return, so route lines follow the current progress.
            var progressionChanged = await _answerLogic.GetQuizProgressionArGame(QuizSettings, Layer);
            await AddRoute();

            // When nothing changed after the first load, the existing pins, carousel and camera
            // are left as they are.
            if (!_firstLoad && !progressionChanged)
                return;

            IsBusy = true;

            await SetUserPosition();

            await _arGameProgressionLogic.StoreArProgression(QuizSettings, Layer.Id);

            // Pins are cleared and refilled by AddGamePois from the layer, progress and locally
            // opened POIs. The returned bindables replace both the view model's list and the
            // session-wide list.
            Pins.Clear();
            var openedPois = (await _localDataContext.GetAll<PoiEntity>()).Where(c => c.Opened && c.LayerId == Layer.Id).ToList();
            var bindables = await MapHelper.AddGamePois(Layer, Pins, OpenPagesCommand, QuizSettings, PoiBindables, openedPois);
            PoiBindables.ReplaceRange(bindables);
            SessionManager.CurrentPoiBindables.ReplaceRange(bindables);
            // Setting index 0 already starts a selection without awaiting it. The "ScrollTo"
            // message moves the carousel view, and the awaited SelectPoi returns early if that pin
            // is already selected or a switch is still running.
            CarouselIndex = 0;
            MessagingCenter.Send(this, "ScrollTo", CarouselIndex);
            if (!PoiBindables.Any()) Circles.Clear();
            await SelectPoi();

            const double padding = 1.0d;

            // Only the first load frames the area of all pins, with a padding of 1.0.
            if (_firstLoad)
            {
                var gotoArea = await Task.Run(() => MapHelper.GetPreviewAreaMapSpan(Pins, padding));
                MoveToRegionRequest.MoveToRegion(gotoArea, true);
            }
            _firstLoad = false;

            await SetPoiDistances();

            // Picks the POI with the smallest DistanceToSelectedPoi. If it lies inside the visible
            // bounds, the camera stays put; otherwise the preview span over all pins is used. With
            // no visible region the Contains check is not true, so the camera moves.
            var area = await Task.Run(() =>
            {
                var closest = PoiBindables?.OrderBy(c => c.DistanceToSelectedPoi)?.FirstOrDefault();

                if (closest == null)
                    return null;

                var positionClosest = new Position(closest.Position.Latitude, closest.Position.Longitude);

                return VisibleRegion?.ToBounds()?.Contains(positionClosest) == true ? null : MapHelper.GetPreviewAreaMapSpan(Pins, padding);
            });

            if(area != null)
                MoveToRegionRequest.MoveToRegion(area, true);

            IsBusy = false;
        }

        /// <summary>
        /// Switches the view model to a layer and empties pins and bindables. An existing
        /// QuizSettings is kept, because ??= loads progress only when none is set.
        /// </summary>
        public async Task InitLayer(Layer layer)
        {
            Layer = layer;
            QuizSettings ??= await _arGameProgressionLogic.GetArProgression(Layer.Id);

            Pins.Clear();
            PoiBindables.Clear();
        }

        /// <summary>
        /// Built anew on every access. Enabling follow mode asks once for automatic POI opening
        /// while that setting has no value. Disabling stops the compass and ignores any failure
        /// from doing so.
        /// </summary>
        public Command<bool> IsFollowingUserCommand => new Command<bool>(async value =>
        {
            if (value && !_settings.AutomaticPoiOpening.HasValue)
            {
                // Probably first time play the game.
                await RequestAutomaticPoiOpening();
            }

            if (!value)
            {
                try
                {
                    Compass.Stop();
                }
                catch
                {
                    //ignore
                }

                return;
            }

            if (VisibleRegion != null)
            {
                // Estimates a zoom level from the mean of the region's latitude and longitude
                // spans. For example, spans of 0.02 and 0.04 degrees give 0.03; 360 / 0.03 =
                // 12000, log2 of that is about 13.55, floored to 13, plus 2 gives 15, which is in
                // range. A 1-degree mean gives 8 + 2 = 10, so the recommended 15 is used.
                var latLng = (VisibleRegion.LatitudeDegrees + VisibleRegion.LongitudeDegrees) / 2;
                var zoom = Math.Floor(Math.Log(360 / latLng, 2)) + 2;
                if (zoom >= _maxZoom && zoom <= _minZoom)
                {
                    _currentZoomLevel = (int)zoom;
                }
                else
                {
                    _currentZoomLevel = _recommendedZoom;
                }
            }

            // Centres the camera on the last known position with heading 0. Android then stops
            // here, and the other platforms start the compass so readings can rotate the map.
            FollowPosition(_userPosition, 0);

            if (Device.RuntimePlatform == global::Xamarin.Forms.Device.Android)
            {
                return;
            }

            try
            {
                // Starts compass readings at UI speed with the low-pass filter on. Unsupported
                // hardware shows a dialog, and other errors are reported.
                Compass.Start(SensorSpeed.UI,
                    true);
            }
            catch (FeatureNotSupportedException)
            {
                await _dialogs.ShowDialog("Niet ondersteund", "Een compas wordt niet ondersteund op dit device.",
                    null, "OK");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        });

        /// <summary>
        /// Builds the popup page for the automatic-opening prompt on a pool thread, then shows it
        /// on the main thread. The method returns without waiting for the user's answer.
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

        private void InitProperties()
        {
            // Loads the map style from an embedded JSON resource and creates the collections the
            // map and carousel bind to.
            CurrentMapStyle = MapStyle.FromJson(
                ResourceLoader.GetEmbeddedResourceString(GetType().GetTypeInfo().Assembly, "MapStyleAr.json")
            );

            PoiBindables = new ObservableRangeCollection<PoiBindable>();
            Pins = new System.Collections.ObjectModel.ObservableCollection<Pin>();
            Circles = new System.Collections.ObjectModel.ObservableCollection<Circle>();
            Polylines = new System.Collections.ObjectModel.ObservableCollection<Polyline>();
        }

        private void InitCommand()
        {
            OpenPagesCommand = new AsyncDelegateCommand<PoiBindable>(OpenPages);
            NavigateToInventoryCommand = new Command(async () => await NavigateToInventory());
            NavigateToLogBookCommand = new Command(async () => await NavigateToLogBook());
        }

        /// <summary>
        /// IsBusy guards against a second open while one is running, and every path that sets it
        /// resets it, sometimes only after the page is pushed on the main thread.
        /// </summary>
        private async Task OpenPages(PoiBindable poi)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            if (!poi.OpenPossible)
            {
                IsBusy = false;
                return;
            }

            Analytics.TrackEvent("Open poi in AR Layer", new Dictionary<string, string> {
                {"Id", poi.Id},
                {"Title", poi.Title},
                {"DeviceId",CoreInit.InstallId },
                { "LayerId", Layer?.Id }
            });

            // AR POI types open the AR view and share the same QuizSettings instance, so progress
            // made there is visible here. Ar and ArCollectable POIs count for the progression once
            // finished there, which only the AR view does.
            if(poi.Type == PoiType.Ar || poi.Type == PoiType.ArCollectable || poi.Type == PoiType.ArInfo || poi.Type == PoiType.ArImage)
            {
                var vm = (ArViewModel)CoreInit.Container.Resolve(typeof(ArViewModel));
                vm.PoiBindable = poi;
                vm.Layer = Layer;
                vm.QuizSettings = QuizSettings;

                await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
                IsBusy = false;
                return;
            }

            // Pages already on the POI open directly. Otherwise they are downloaded only when
            // auto-translate is on, the layer is known not to be a game and internet is available;
            // a null Layer skips the download.
            var poiCarouselViewModel = (PoiCarouselViewModel)CoreInit.Container.Resolve(typeof(PoiCarouselViewModel));
            if (poi.Templates != null)
            {
                await OpenDownloadedPages(poi, poiCarouselViewModel).ConfigureAwait(false);
                return;
            }

            if (_settings.AutoTranslate && Layer?.IsGame == false && Connectivity.NetworkAccess == NetworkAccess.Internet)
                await DownloadAndOpenPages(poi, poiCarouselViewModel);
            else
                IsBusy = false;
        }

        /// <summary>
        /// Moves the camera only on Android, with a 150 ms animation on the main thread. A failure,
        /// such as having no known position, is reported together with the zoom and heading.
        /// </summary>
        private void FollowPosition(GeolocatorPosition e, double positionHeading)
        {
            if (!Device.RuntimePlatform.Equals("Android")) return;

            try
            {
                var position = new Position(e.Latitude, e.Longitude);
                var cameraPosition = new CameraPosition(position, _currentZoomLevel,
                     positionHeading);

                var moveToPosition = CameraUpdateFactory.NewCameraPosition(cameraPosition);
                var transitionTime = new TimeSpan(0, 0, 0, 0, 150);

                if (Device.RuntimePlatform == global::Xamarin.Forms.Device.Android)
                {
                    MainThread.BeginInvokeOnMainThread(() => AnimateCameraRequest.AnimateCamera(moveToPosition, transitionTime));
                }
                else
                {
                    AnimateCameraRequest.AnimateCamera(moveToPosition, transitionTime);
                }
            }
            catch (Exception ex)
            {
                var props = new Dictionary<string, string>
                {
                    { "currentZoomLevel:", _currentZoomLevel.ToString() },
                    { "positionHeading:", positionHeading.ToString(CultureInfo.InvariantCulture) },
                };

                Crashes.TrackError(ex, props);
            }
        }

        /// <summary>
        /// Starts geolocator listening when location permission is granted and it is not already
        /// running: every 3 s or 2 m on Android, every 15 s or 20 m elsewhere, with heading
        /// included. The last known location fills _userPosition only if no position is known yet.
        /// </summary>
        private async Task SetUserPosition()
        {
            var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);

            if (status == PermissionStatus.Granted && !CrossGeolocator.Current.IsListening)
            {
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(3), distanceFilter: 2, true);
                }
                else
                {
                    await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(15), distanceFilter: 20, true);
                }
            }

            if (CrossGeolocator.Current.IsListening)
                _userPosition ??= await CrossGeolocator.Current.GetLastKnownLocationAsync();
        }

        /// <summary>
        /// Copies the POI's templates and numbers them from 1, so three templates get Index 1, 2
        /// and 3, each with TotalPages 3. The page is built on a pool thread and pushed on the main
        /// thread, where IsBusy is reset.
        /// </summary>
        private async Task OpenDownloadedPages(PoiBindable poi, PoiCarouselViewModel vm)
        {
            await Task.Run(() =>
            {
                vm.Templates = poi.Templates.ToList();
                vm.Templates.ForEach(c => c.Index = vm.Templates.IndexOf(c) + 1);
                vm.Templates.ForEach(c => c.TotalPages = vm.Templates.Count);
                if (Layer != null) vm.Templates.ForEach(c => c.Layer = Layer);
                var page = ViewFactory.Instance.CreatePage(vm);

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushModalAsync(page);
                    IsBusy = false;
                });
            });
        }

        /// <summary>
        /// Same numbering and navigation as OpenDownloadedPages, but the templates are first
        /// downloaded for the POI id.
        /// </summary>
        private async Task DownloadAndOpenPages(PoiBindable poi, PoiCarouselViewModel vm)
        {
            try
            {
                vm.Templates = await _layersLogic.DownloadTemplates(poi.Id);
            }
            catch (Exception e)
            {
                // When the download fails, the error is tracked, IsBusy is reset and the method returns.
                Crashes.TrackError(e);
                IsBusy = false;

                return;
            }
            vm.Templates.ForEach(c => c.Index = vm.Templates.IndexOf(c) + 1);
            vm.Templates.ForEach(c => c.TotalPages = vm.Templates.Count);
            if (Layer != null) vm.Templates.ForEach(c => c.Layer = Layer);
            var page = ViewFactory.Instance.CreatePage(vm);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushModalAsync(page);
                IsBusy = false;
            });
        }

        /// <summary>
        /// Swaps the selection: resets the old pin's icon, finds the bindable by the pin's tag and
        /// checks whether it can be opened from the user's position. It then draws its radius
        /// circle, syncs the carousel, gives haptic feedback off Android, sets the selected icon
        /// and optionally animates the camera.
        /// </summary>
        private async Task SelectPin(Pin pin, bool customMove = false, bool withCarousel = false)
        {
            if (_selectedPin == pin) return;
            // _switching stays true while the previous selection is cleared. This blocks
            // PinClickedCommand and SelectPoi from starting an overlapping selection. If
            // _selectedPin ends up null, _switching is reset before the method returns.
            _switching = true;

            await ClearSelection();

            _selectedPin = pin ?? null;

            if (_selectedPin == null)
            {
                _switching = false;
                return;
            }

            // A pin whose tag matches no bindable stays as _selectedPin while SelectedPoi is null,
            // and nothing else is drawn.
            SelectedPoi =
                PoiBindables.FirstOrDefault(c => c.Id == _selectedPin.Tag?.ToString());
            _switching = false;

            if (SelectedPoi == null)
                return;

            Analytics.TrackEvent("Poi Selected", new Dictionary<string, string> {
                {"Poi ID", SelectedPoi.Id},
                {"Title", SelectedPoi.Title},
                {"DeviceId",CoreInit.InstallId }
            });

            if (_userPosition != null) SelectedPoi.CanOpenPoi(_userPosition, _translator);


            // poi circle
            if (SelectedPoi.Radius > 0)
            {
                var circle =
                    new Circle
                    {
                        IsClickable = false,
                        Center = new Position(SelectedPoi.Position.Latitude, SelectedPoi.Position.Longitude),
                        StrokeColor = Color.FromHex(Colors.POI_STROKE),
                        StrokeWidth = 3,
                        FillColor = Color.FromHex(Colors.POI_FILL),
                        Radius = Distance.FromMeters(SelectedPoi.Radius)
                    };

                Circles.Add(circle);
            }

            // Setting the index runs SelectPoi again. It finds this same pin and returns at the
            // reference check, so the loop stops there.
            CarouselIndex = PoiBindables.IndexOf(SelectedPoi);

            if (withCarousel)
                MessagingCenter.Send(this, "ScrollTo", CarouselIndex);

            if (Device.RuntimePlatform != global::Xamarin.Forms.Device.Android)
            {
                DependencyService.Get<IHapticFeedBack>().VibrateMedium();
            }

            // Default POIs use their category icon and the other types use their AR-type icon;
            // true requests the selected variant.
            var skiaPoiStream = SelectedPoi.Type == PoiType.Default ?
                await DependencyService.Get<ISkiaPoi>().GetPoi(SelectedPoi.PoiCategory, true, null) :
                await DependencyService.Get<ISkiaPoi>().GetArPoi(SelectedPoi.Type, true);

            pin.Icon = BitmapDescriptorFactory.FromStream(skiaPoiStream);

            if (customMove)
            {
                const int milliseconds = 200;

                var timespan = TimeSpan.FromMilliseconds(milliseconds);

                var newPosition = CameraUpdateFactory.NewPosition(pin.Position);
                if (Device.RuntimePlatform == global::Xamarin.Forms.Device.Android)
                {
                    MainThread.BeginInvokeOnMainThread(() => AnimateCameraRequest.AnimateCamera(newPosition, timespan));
                }
                else
                {
                    AnimateCameraRequest.AnimateCamera(newPosition, timespan);
                }

                _switching = false;
            }
        }

        /// <summary>
        /// Runs only when CarouselIndex is a valid index into Pins and no switch is running. It
        /// finds the pin whose tag equals the carousel POI's id and selects it with a camera move.
        /// </summary>
        private async Task SelectPoi()
        {
            if (!(Pins.Count > CarouselIndex && CarouselIndex > -1) || _switching) return;

            var selectedPin = Pins.FirstOrDefault(c => c.Tag.Equals(PoiBindables[CarouselIndex].Id));
            await SelectPin(selectedPin, true).ConfigureAwait(false);

            Analytics.TrackEvent("Poi Swipe", new Dictionary<string, string> {
                {"DeviceId",CoreInit.InstallId },
                {"Poi ID", PoiBindables[CarouselIndex].Id},
                {"Title", PoiBindables[CarouselIndex].Title },
                { "LayerId", Layer?.Id }
            });
        }

        /// <summary>
        /// Always removes the selection circles. The previous pin gets its unselected icon back and
        /// is forgotten only when its bindable is still found.
        /// </summary>
        private async Task ClearSelection()
        {
            Circles.Clear();

            if (_selectedPin != null)
            {
                SelectedPoi = null;
                if (PoiBindables?.Any() != true) return;

                var poi = PoiBindables?.FirstOrDefault(c => c.Id == _selectedPin.Tag?.ToString());

                if (poi != null)
                {
                    var skiaPoiStream = poi.Type == PoiType.Default ?
                        await DependencyService.Get<ISkiaPoi>().GetPoi(poi.PoiCategory, false, null):
                        await DependencyService.Get<ISkiaPoi>().GetArPoi(poi.Type, false);

                    _selectedPin.Icon = BitmapDescriptorFactory.FromStream(skiaPoiStream);

                    _selectedPin = null;
                }
                
                
            }
        }

        /// <summary>
        /// Requests location permission when it is not granted, then checks again, because the
        /// request's result is not used. With permission, each POI's open state is updated from the
        /// user's position; every error is reported instead of thrown.
        /// </summary>
        private async Task SetPoiDistances()
        {
            try
            {
                var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);

                if (status != PermissionStatus.Granted)
                {
                    var newStatus = await _permissions.RequestPermissionsAsync(Permission.Location);
                }

                status = await _permissions.CheckPermissionStatusAsync(Permission.Location);

                if (status == PermissionStatus.Granted)
                {
                    if (_userPosition == null)
                        _userPosition = await CrossGeolocator.Current.GetLastKnownLocationAsync();

                    PoiBindables?.ForEach(c => c.CanOpenPoi(_userPosition, _translator));
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Subscribed on iOS only. It rotates the camera to the magnetic heading with no animation.
        /// Without a position, it fetches the last known one in the background so later readings
        /// can use it.
        /// </summary>
        private void Compass_ReadingChanged(object sender, CompassChangedEventArgs e)
        {
            if (_userPosition != null)
            {
                var cameraPosition = new CameraPosition(
                    new Position(_userPosition.Latitude,
                        _userPosition.Longitude), _currentZoomLevel,
                    e.Reading.HeadingMagneticNorth);
                AnimateCameraRequest.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition),
                    new TimeSpan(0, 0, 0, 0, 0));
            }
            else
            {
                Task.Run(async () =>
                {
                    var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
                    if (status == PermissionStatus.Granted)
                        _userPosition = await CrossGeolocator.Current.GetLastKnownLocationAsync();
                });
            }
        }

        /// <summary>
        /// Distances are summed in metres and the POIs are refreshed once 10 m is reached. For
        /// example, moves of 4 m and then 7 m total 11 m, which triggers the refresh and resets the
        /// sum. The first event only stores the position.
        /// </summary>
        private async Task UpdatePosition(GeolocatorPosition newPosition)
        {
            if (_userPosition != null && newPosition != null)
                _distanceTraveled += (newPosition.CalculateDistance(_userPosition,
                    GeolocatorUtils.DistanceUnits.Kilometers) * 1000);
            _userPosition = newPosition;

            if (_distanceTraveled < 10) return;

            PoiBindables?.ForEach(c => c.CanOpenPoi(_userPosition, _translator));

            // Automatic opening needs both follow mode and the setting explicitly set to true.
            if (IsFollowingUser && _settings.AutomaticPoiOpening == true)
                OpenClosestPoiIfAvailable(_userPosition);

            _distanceTraveled = 0;

            if (IsFollowingUser && _userPosition != null)
                FollowPosition(_userPosition, _userPosition?.Heading ?? 0);
            if (IsFollowingUser)
                GpsHelper.VerifyGpsSignal(_userPosition);
        }

        private void OpenClosestPoiIfAvailable(GeolocatorPosition userPosition)
        {
            // The POI found nearest to the user is opened at most once, on the main thread,
            // through the same OpenPages path a user tap takes.
            var poi = SessionManager.GetClosestPoi(userPosition);

            if (poi == null || _openedPois.Contains(poi.Id))
                return;

            _openedPois.Add(poi.Id);
            MainThread.BeginInvokeOnMainThread(async () => await OpenPages(poi));
        }

        /// <summary>
        /// Rebuilds the route lines from the layer's route URL, progress and POIs. Routes with
        /// fewer than two positions are skipped, since they cannot form a line.
        /// </summary>
        private async Task AddRoute()
        {
            var routes = await MapHelper.GetRouteForAr(Layer.RouteJsonUrl, QuizSettings, Layer.Pois.ToList());

            Polylines.Clear();
            if (routes != null)
            {
                foreach (var route in routes)
                {
                    if (route.Positions.Count <= 1)
                        continue;

                    Polylines.Add(route);
                }
            }
        }

        /// <summary>
        /// This is an async void event handler, so the exception is tracked, not rethrown.
        /// </summary>
        private async void PositionChanged(object sender, PositionEventArgs e)
        {
            try
            {
                await UpdatePosition(e.Position);
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// The busy guard blocks a double tap from pushing two inventory pages; IsBusy is cleared
        /// once the modal push finishes.
        /// </summary>
        private async Task NavigateToInventory()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            var vm = (InventoryViewModel)CoreInit.Container.Resolve(typeof(InventoryViewModel));
            vm.Layer = Layer;
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            IsBusy = false;
        }

        /// <summary>
        /// Works the same way as NavigateToInventory, but opens the log book for the current layer.
        /// </summary>
        private async Task NavigateToLogBook()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            var vm = (LogBookViewModel)CoreInit.Container.Resolve(typeof(LogBookViewModel));
            vm.Layer = Layer;
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            IsBusy = false;
        }
    }
}
