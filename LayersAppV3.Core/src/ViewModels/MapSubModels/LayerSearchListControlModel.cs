/*
 * View model behind a searchable, paged list of layers shown with a map. The constructor builds
 * the logic objects, wires the commands, starts a background update of local layers, and sets the
 * default date and sort. Init is the central reload: it counts active filters, resets to page 1,
 * fetches the first page, records the returned ids in LayerFilter, replaces Layers, and then runs
 * the map move and refresh commands. ItemsTresholdReached appends later pages using the same
 * LayerSearchModel, while sort changes, unfocus and ResetFilters all end in Init.
 * MapSharedBindable.IsBusyBlock is the shared flag that place selection and paging check, and Init
 * holds it while loading. GetCurrentPlace and SetCurrentPlace resolve the device location and
 * write it into CurrentPlace.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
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
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersDTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using SelneNor.Core.Auth;
using Unity;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.MapSubModels
{
    /// <summary>
    /// Holds the search state for the list control; LayerSearchModel is the request object that
    /// every fetch sends, and the Layers collection holds what has been loaded so far.
    /// </summary>
    public class LayerSearchListControlModel : LayerSearchBindable
    {
        readonly LayersLogic _layersLogic;
        readonly PoiAvailabilityLogic _poiAvailibilityLogic;
        readonly IOfflineLogic _offlineLogic;
        readonly AnswerLogic _answerLogic;
        readonly IAppSettings _settings;

        readonly IDialogs _dialogs;
        readonly ITranslator _translator;
        readonly IPermissions _permissions;
        readonly IAuthManager _authManager;
        readonly GeolocationLogic _geolocationLogic;
        /// <summary>
        /// The most recent page result, kept so that paging can compare the next page number with
        /// its PageCount.
        /// </summary>
        PagedLayers _lastPagedLayersResult;
        bool _isBusy;

        private bool showOnboarding = true;

        /// <summary>
        /// Set while a scan runs, so a second tap on the scan command returns at once instead of
        /// starting another scan.
        /// </summary>
        private QrCodeHelper qrScanner;

        private DateTime? selectedDate;

        readonly IDiscountLogic _discountLogic;

        /// <summary>
        /// The setter also copies the value into LayerSearchModel.When and updates HasDate before
        /// raising the change, so the picker and the request stay in step.
        /// </summary>
        public DateTime? SelectedDate {
            get => selectedDate;
            set
            {
                if (LayerSearchModel != null)
                    LayerSearchModel.When = value;
                HasDate = value.HasValue;
                SetPropertyValue(ref selectedDate, value);
            }
        }

        public IAsyncDelegateCommand WhereEntryTapCommand { get; set; }
        public IAsyncDelegateCommand OpenSearch { get; set; }
        public IAsyncDelegateCommand ItemTresholdReachedCommand { get; set; }
        public IAsyncDelegateCommand UnFocusedRefresh { get; set; }
        public Xamarin.Forms.Command GoToFilterPageCommand { get; set; }
        public ICommand FocusPickerCommand { get; set; }
        public IAsyncDelegateCommand QrCodeScanCommand { get; }
        public ICommand SortChangedCommand { get; }
        public Xamarin.Forms.Command<DatePicker> DatePickerCommand { get; set; }
        public LayerSearchModel LayerSearchModel { get; set; }
        public IViewModelNavigation Navigation { get; set; }
        public IAsyncDelegateCommand CloseModalCommand { get; set; }
        public IAsyncDelegateCommand RefreshMapCommand { get; set; }
        public IDelegateCommand MapMoveCommand { get; set; }
        public IAsyncDelegateCommand ResetCommand { get; set; }

        public MapSharedBindable MapSharedBindable { get; set; }

        /// <summary>
        /// LayersLogic, GeolocationLogic, AnswerLogic and PoiAvailabilityLogic are built here from
        /// the injected contexts; offline and discount logic are taken as given.
        /// </summary>
        public LayerSearchListControlModel(IAuthManager authManager,
            IAppSettings settings,
            ITranslator translator,
            IDialogs dialogs,
            IServiceDataContext context,
            ILocalDataContext localDataContext,
            IGeolocator geolocator,
            IPermissions permissions,
            IConnectivity connectivity,
            MapSharedBindable mapSharedBindable,
            LayerSearchModel layerSearchModel,
            IAsyncDelegateCommand refreshMapCommand,
            IDelegateCommand mapMoveCommand,
            IOfflineLogic offlineLogic,
            IDiscountLogic discountLogic)
        {
            _settings = settings;
            _permissions = permissions;
            _dialogs = dialogs;
            _translator = translator;
            _authManager = authManager;
            RefreshMapCommand = refreshMapCommand;
            MapMoveCommand = mapMoveCommand;
            LayerSearchModel = layerSearchModel;

            _layersLogic = new LayersLogic(authManager, settings, translator, context, localDataContext, geolocator, permissions, connectivity);
            _offlineLogic = offlineLogic;
            _discountLogic = discountLogic;
            _geolocationLogic = new GeolocationLogic(translator, localDataContext, geolocator);
            _answerLogic = new AnswerLogic(translator, localDataContext, settings);

            _poiAvailibilityLogic = new PoiAvailabilityLogic(translator, localDataContext, context, authManager);

            MapSharedBindable = mapSharedBindable;

            WhereEntryTapCommand = new AsyncDelegateCommand(WhereEntryTapped);
            ItemTresholdReachedCommand = new AsyncDelegateCommand(ItemsTresholdReached);
            QrCodeScanCommand = new AsyncDelegateCommand(ScanQr);
            UnFocusedRefresh = new AsyncDelegateCommand(UnFocused);
            GoToFilterPageCommand = new Xamarin.Forms.Command(
                async () => await Task.Run(NavigateToFilter));
            SortChangedCommand = new AsyncDelegateCommand(SortChangedAsync);
            FocusPickerCommand = new Xamarin.Forms.Command<Xamarin.Forms.Picker>(FocusPicker);
            DatePickerCommand = new Xamarin.Forms.Command<DatePicker>(OpenDatePicker);
            ResetCommand = new AsyncDelegateCommand(ResetFilters);

            //Load local POIs and Layers
            Task.Run(_offlineLogic.UpdateLocalLayers);

            // Runs after LayerSearchModel is assigned, so the setter also sets
            // LayerSearchModel.When to today.
            SelectedDate = DateTime.Today;


            Sortables = new ObservableRangeCollection<string>
            {
                _translator.Get("Standard"), _translator.Get("Date")
            };
            // Defaults to the "Standard" entry; SortChangedAsync sends an empty sort for anything
            // other than the "Date" entry.
            SelectedSort = Sortables[0];
        }
        /// <summary>
        /// Resolves the location only when there is no place yet or the place is the "NoLocation"
        /// one. The manual-location prompt is shown at most once per instance because of
        /// _didRequest. If GetCurrentPlace returns null, place?.Name is null, so the else branch
        /// runs and SetCurrentPlace falls back to the default location.
        /// </summary>
        public async Task LayerSearchListControlOnAppearing()
        {
            if (CurrentPlace == null || CurrentPlace.Name == _translator.Get("NoLocation"))
            {
                Place place = await GetCurrentPlace();
                if (place?.Name == _translator.Get("NoLocation") && !_didRequest)
                {
                    _didRequest = true;
                    await _dialogs.ShowDialog(_translator.Get("NoLocation"), _translator.Get("RequestForManualLocation"));
                    
                    await WhereEntryTapped();
                }
                else
                {
                    SetCurrentPlace(place);
                }
            }
        }
        /// <summary>
        /// Becomes true once the user has been asked to choose a place by hand.
        /// </summary>
        bool _didRequest;
        /// <summary>
        /// Reloads the list from page 1. It sets IsBusyBlock and ResultsLoading while it works and
        /// clears them after the fetch or after a handled LogicException.
        /// </summary>
        public async Task Init()
        {
            MapSharedBindable.IsBusyBlock = true;
            ResultsLoading = true;
            Layers?.Clear();
            CollectionViewYOffset = 0;
            // FilterCount is recomputed only when Categories is set; otherwise the previous count
            // stays. Example: two categories, Event on, tags present, Range 99999 and route
            // lengths 0 and 999999999 give 2 + 1 + 1 = 4.
            if (LayerSearchModel?.Categories != null)
            {
                int _count = LayerSearchModel.Categories.Count();

                if (LayerSearchModel.LayerTypes.Event) _count++;
                if (LayerSearchModel.LayerTypes.Game) _count++;
                if (LayerSearchModel.LayerTypes.Route) _count++;

                // 99999 for Range, and 0 with 999999999 for route length, are treated as "no
                // filter" and are not counted.
                if (LayerSearchModel.Range != 99999) _count++;
                if (LayerSearchModel.MinimumRouteLength != 0 || LayerSearchModel.MaximumRouteLength != 999999999) _count++; ;
                if (LayerSearchModel.Tags?.Any() == true) _count++;
                FilterCount = _count;
            }
            
            try
            {
                if (LayerSearchModel == null) return;

                LayerSearchModel.Page = 1;
                // Tells subscribers that the list has gone back to its first page.
                MessagingCenter.Send(this, "ResetPageLayersListAndroid");

                // Compares the shared layers view model's place name with the translated
                // "CurrentLocation" text, so the flag depends on the current language string.
                LayerSearchModel.UseCurrentPosition =
                CoreInit.LayersViewModelInstance.Place?.Name == _translator.Get("CurrentLocation");


                //Get first results
                LayerSearchModel.LayerFilter = new List<string>();
                _lastPagedLayersResult = await _layersLogic.GetLayers(LayerSearchModel);
                LayerSearchModel.LayerFilter.AddRange(_lastPagedLayersResult.Layers.Select(l => l.Id));
                // Drops any id that was added twice.
                LayerSearchModel.LayerFilter = LayerSearchModel.LayerFilter.Distinct().ToList();
                Layers ??= new ObservableRangeCollection<Layer>();
                Layers?.ReplaceRange(_lastPagedLayersResult.Layers);
                // Turns the load-more threshold back on, since paging sets it to -1 after the last
                // page.
                ItemTreshold = 1;
                // The map is moved and refreshed only after the list and LayerFilter hold the new
                // results.
                MapMoveCommand.Execute(null);
                await RefreshMapCommand.ExecuteAsync();
            }
            catch (LogicException ex)
            {
                string _tags = String.Join(", ", LayerSearchModel?.Tags ?? new List<string>());
                string _categories = String.Join(", ", LayerSearchModel?.Categories?.Select(c => c.ToString()) ?? new List<string>());
                Dictionary<string, string> _properties = new Dictionary<string, string>()
                {
                    { "When" , LayerSearchModel?.When?.ToString() },
                    { "SearchText" , LayerSearchModel?.SearchDescription},
                    { "Range" , LayerSearchModel?.Range.ToString()},
                    { "Tags" , _tags},
                    { "Categories" , _categories},
                    { "ShowEducational" , LayerSearchModel?.ShowEducationLayers.ToString()},
                    { "ProfileType" , LayerSearchModel?.ProfileType.ToString()},
                    { "DeviceId" , CoreInit.InstallId},
                };
                Crashes.TrackError(ex, _properties);
                await _dialogs.ShowDialog(ex.Title, ex.Message);
            }

            ResultsLoading = false;
            MapSharedBindable.IsBusyBlock = false;
            _isBusy = false;
        }

        #region Commands

        /// <summary>
        /// Opens place selection as a modal page, passing the current place and first creating an
        /// empty one if there is none. IsBusyBlock keeps repeated taps from pushing more than one
        /// page.
        /// </summary>
        private async Task WhereEntryTapped()
        {
            if (MapSharedBindable.IsBusyBlock) return;
            MapSharedBindable.IsBusyBlock = true;
            PlaceSelectViewModel vm = CoreInit.Container.Resolve<PlaceSelectViewModel>();
            vm.CurrentPlace = CurrentPlace ??= new PlaceBindable();
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            MapSharedBindable.IsBusyBlock = false;
        }
        #endregion

        #region Helper

        /// <summary>
        /// Checks the location permission and asks for it when it is not granted. After asking, the
        /// status is either Granted or Denied, because Granted requires every returned status to be
        /// Granted. On denial, CurrentPlace becomes a "NoLocation" place at 0,0 with radius 99999,
        /// and a matching Place is returned. On success, both are built from the device position. A
        /// LogicException is logged as an analytics event, null is returned, and CurrentPlace is
        /// left unchanged.
        /// </summary>
        public async Task<Place> GetCurrentPlace()
        {
            Place place;

            try
            {
                PermissionStatus status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    Dictionary<Permission, PermissionStatus> result = await _permissions.RequestPermissionsAsync(Permission.Location);
                    status = result.Values.All(c => c == PermissionStatus.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
                }
                if (status == PermissionStatus.Denied)
                {
                    CurrentPlace = new PlaceBindable
                    {
                        Name = _translator.Get("NoLocation"),
                        Latitude = 0.0,
                        Longitude = 0.0,
                        Radius = 99999
                    };
                    return new Place
                    {
                        Name = _translator.Get("NoLocation"),
                        Latitude = 0.0,
                        Longitude = 0.0
                    };
                }
                   
                Plugin.Geolocator.Abstractions.Position currentPosition = await _geolocationLogic.GetCurrentLocation();
                CurrentPlace = new PlaceBindable()
                {
                    Name = _translator.Get("CurrentLocation"),
                    Latitude = currentPosition.Latitude,
                    Longitude = currentPosition.Longitude,
                    Radius = 99999
                };
                place = new Place()
                {
                    Name = _translator.Get("CurrentLocation"),
                    Latitude = currentPosition.Latitude,
                    Longitude = currentPosition.Longitude,
                };
            }
            catch (LogicException ex)
            {
                var properties = new Dictionary<string, string> { { "Title", ex.Title }, { "Message", ex.Message } };
                Analytics.TrackEvent("GetLocationFailure", properties);
                place = null;
            }
            return place;
        }

        /// <summary>
        /// Copies a given place into the existing CurrentPlace object and sets radius 30; null
        /// replaces it with the default location, also at radius 30. After OnAppearing this
        /// overrides the radius 99999 set by GetCurrentPlace.
        /// </summary>
        public void SetCurrentPlace(Place place)
        {
            if (CurrentPlace == null) CurrentPlace = new PlaceBindable();
            if (place != null)
            {
                CurrentPlace.Name = place.Name;
                CurrentPlace.Latitude = place.Latitude;
                CurrentPlace.Longitude = place.Longitude;
                CurrentPlace.Radius = 30;
            }
            else
            {
                CurrentPlace = Utilities.Constants.DefaultLocation();
                CurrentPlace.Radius = 30;
            }
        }

        /// <summary>
        /// Loads the next page when the list nears its end. It does nothing while a load or refresh
        /// is running. Example: Page 3 with PageCount 3 gives 4 &gt; 3, so the threshold is set to
        /// -1 and no request is made.
        /// </summary>
        private async Task ItemsTresholdReached()
        {
            if (MapSharedBindable.IsBusyBlock) return;
            if (IsRefreshing) return;
            if (_lastPagedLayersResult != null && LayerSearchModel.Page + 1 > _lastPagedLayersResult.PageCount)
            {
                ItemTreshold = -1;
                return;
            }
            IsRefreshing = true;

            try
            {
                LayerSearchModel.Page += 1;
                // Without a search position, no request is made.
                if (LayerSearchModel.Where == null)
                {
                    IsRefreshing = false;
                    return;
                }
                _lastPagedLayersResult = await _layersLogic.GetLayers(LayerSearchModel);
                LayerSearchModel.LayerFilter.AddRange(_lastPagedLayersResult.Layers.Select(l => l.Id));
                LayerSearchModel.LayerFilter = LayerSearchModel.LayerFilter.Distinct().ToList();
                // Appends rather than replaces, so earlier pages stay in the list.
                Layers.AddRange(_lastPagedLayersResult.Layers, NotifyCollectionChangedAction.Add);
                MessagingCenter.Send(this, "ItemsTresholdReached");
            }
            catch (LogicException ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(ex.Title, ex.Message);
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Creates the collection if needed, then replaces its contents on the main thread, because
        /// the collection is bound to the UI and this may be called from a background thread.
        /// </summary>
        public async Task ReplaceResultsAsync(IEnumerable<Layer> layers)
        {
            if (Layers == null) Layers = new ObservableRangeCollection<Layer>();
            await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() =>
            {
                Layers?.ReplaceRange(layers);
            });
        }
        private async Task NavigateToFilter()
        {
            if (MapSharedBindable.IsBusyBlock) return;
            MapSharedBindable.IsBusyBlock = false;
        }

        /// <summary>
        /// The "Date" entry sorts by "StartDate desc"; every other entry sends an empty sort. Then
        /// the list reloads from page 1.
        /// </summary>
        private async Task SortChangedAsync()
        {
            LayerSearchModel.Sort = SelectedSort == _translator.Get("Date") ? "StartDate desc" : "";
            await Init();
        }

        private void FocusPicker(Picker picker)
        {
            if (!picker.IsFocused) picker.Focus();

        }

        /// <summary>
        /// Sets a date first when there is none, so the picker opens on today.
        /// </summary>
        private void OpenDatePicker(DatePicker picker)
        {
            if (!SelectedDate.HasValue)
                SelectedDate = DateTime.Today;

            picker.Focus();


        }
        #endregion

        /// <summary>
        /// Reloads the whole list when the search entry loses focus.
        /// </summary>
        private async Task UnFocused()
        {
            await Init();
        }

        #region Qr Functionality

        /// <summary>
        /// Runs one scan at a time through a fresh helper; a successful scan turns the map on, and
        /// the helper is cleared afterwards.
        /// </summary>
        private async Task ScanQr()
        {
            if (qrScanner != null) return;
            qrScanner = new QrCodeHelper();
            var success = await qrScanner.ScanQr(Navigation, _settings, _answerLogic, _layersLogic, _discountLogic, _dialogs, _translator, _poiAvailibilityLogic, _authManager, _permissions);

            if(success)
            {
                MapSharedBindable.MapActive = true;
            }
            
            qrScanner = null;
            return;
        }

        #endregion

        /// <summary>
        /// Clears the date, text, categories, types, tags, range, route lengths and page, then
        /// reloads. The date and text fields are reset even when there is no LayerSearchModel.
        /// </summary>
        private async Task ResetFilters()
        {
            SelectedDate = DateTime.Today;
            WhatString = string.Empty;
            if (LayerSearchModel == null) return;
            // Runs after the SelectedDate setter, so When ends as the current time rather than
            // midnight.
            LayerSearchModel.When = DateTime.Now;
            LayerSearchModel.SearchDescription = string.Empty;
            LayerSearchModel.Categories = null;
            LayerSearchModel.Range = 999999;
            LayerSearchModel.Page = 1;
            MessagingCenter.Send(this, "ResetPageLayersListAndroid");
            LayerSearchModel.LayerTypes = new LayerTypeProperty();
            LayerSearchModel.UseCurrentPosition =
                CurrentPlace?.Name == _translator.Get("CurrentLocation");
            // Uses the current place coordinates, or 0,0 when there is no place.
            LayerSearchModel.Where = new LayersDTO.Position
            {
                Latitude = CurrentPlace?.Latitude ?? 0.0,
                Longitude = CurrentPlace?.Longitude ?? 0.0
            };
            LayerSearchModel.LayerFilter = new List<string>();
            // Runs after UseCurrentPosition has been computed, so that flag reflects the previous
            // name; the coordinates keep their values.
            if (CurrentPlace != null) CurrentPlace.Name = _translator.Get("CurrentLocation");
            LayerSearchModel.MinimumRouteLength = 0;
            LayerSearchModel.MaximumRouteLength = 999999999;
            LayerSearchModel.Tags?.Clear();
            // Init skips the count because Categories is now null, so FilterCount stays 0 after
            // the reload.
            FilterCount = 0;

            await Init();
        }
    }
}
