/*
 * Builds a personal route on a map: the user picks a route type, nearby waypoint pins load around
 * the device position, and tapping pins appends their points to an ordered waypoint list. After
 * each change, route logic is asked for directions, and the polyline, totals and per-leg distances
 * are redrawn. Save hands the result to a save view model. Pins and Waypoints are linked only by
 * pin Tag, which holds the point's Guid Id and is compared through ToString. Pin taps resolve
 * against _allWaypoints, so SetWaypoints (reached through ChooseRouteMode and LoadWaypoints) has
 * to run before any tap can add a waypoint. IsBusy makes taps and refreshes return early while
 * work is running.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.ViewModels.PersonalRoutes;
using LayersDTO;
using LayersDTO.PersonalRoute;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Unity;
using Position = Xamarin.Forms.GoogleMaps.Position;
using Route = LayersDTO.PersonalRoute.Route;

namespace LayersAppV3.Core.ViewModels.PersonalRoutes
{
    public class CreatePersonalRouteViewModel : BaseViewModel
    {
        private readonly IDialogs _dialogs;
        private readonly IPersonalRouteLogic _personalRouteLogic;
        /// <summary>
        /// Points returned by the most recent SetWaypoints call; it is null until that call
        /// completes, and pin taps look their tag up here.
        /// </summary>
        private List<RouteNodePoi> _allWaypoints;
        private readonly ITranslator _translator;
        private readonly IGeolocationLogic _geolocationLogic;
        private readonly IAppSettings _settings;
        /// <summary>
        /// Lets OnAppearing enter choose mode only on the first appearance.
        /// </summary>
        private bool _onceOnAppearing = true;
        /// <summary>
        /// Starts true to match the initially empty Waypoints collection.
        /// </summary>
        private bool _emptyWaypoint = true;
        private MapType _currentMapType;
        private MapStyle currentMapStyle;
        private TimeSpan _durationRoute;
        private double _lengthRoute;
        private bool _showPosition;
        private CameraPosition _currentCameraPosition;
        private bool _chooseMode;
        /// <summary>
        /// Starts as Electrical until ChooseRouteMode replaces it with the user's choice.
        /// </summary>
        private RouteType _routeType = RouteType.Electrical;
        private RouteStatus _routeStatus;
        /// <summary>
        /// Set by a pin tap just before GenerateRoute, so only a route attempt caused by adding a
        /// waypoint removes that waypoint on failure; attempts after a deletion keep the list
        /// intact.
        /// </summary>
        private bool _lastWaypointAdded;
        /// <summary>
        /// Re-reads map style and map type from settings, so changes made on other pages apply when
        /// the app resumes.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            CurrentMapStyle = MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly, _settings);
            CurrentMapType = MapHelper.GetMapType(_settings);
        }
        public MapType CurrentMapType
        {
            get => _currentMapType;
            set => SetPropertyValue(ref _currentMapType, value);
        }

        public MapStyle CurrentMapStyle
        {
            get => currentMapStyle;
            set => SetPropertyValue(ref currentMapStyle, value);
        }

        public bool EmptyWaypoint
        {
            get => _emptyWaypoint;
            set => SetPropertyValue(ref _emptyWaypoint, value);
        }

        public TimeSpan DurationRoute
        {
            get => _durationRoute;
            set => SetPropertyValue(ref _durationRoute, value);
        }

        public double LengthRoute
        {
            // The field holds meters and the getter returns kilometers, so setting 2500 reads back
            // as 2.5; Save reads the raw field to get meters.
            get => _lengthRoute / 1000;
            set => SetPropertyValue(ref _lengthRoute, value);
        }

        public bool ShowPosition
        {
            get => _showPosition;
            set => SetPropertyValue(ref _showPosition, value);
        }

        public CameraPosition CurrentCameraPosition
        {
            get => _currentCameraPosition;
            set => SetPropertyValue(ref _currentCameraPosition, value);
        }

        /// <summary>
        /// The map listens to this object; LoadWaypoints uses it to center the view on the located
        /// position.
        /// </summary>
        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();

        public ObservableCollection<Pin> Pins { get; set; } = new ObservableCollection<Pin>();
        public ObservableCollection<Polyline> Polylines { get; set; } = new ObservableCollection<Polyline>();

        /// <summary>
        /// Ordered list of chosen points, and this order is the order of the route coordinates; the
        /// same point can appear more than once, which DeleteWaypoint takes into account.
        /// </summary>
        public ObservableCollection<RouteNodePoiBindable> Waypoints { get; set; } =
            new ObservableCollection<RouteNodePoiBindable>();

        public bool ChooseMode
        {
            get => _chooseMode;
            set => SetPropertyValue(ref _chooseMode, value);
        }

        public RouteType RouteType
        {
            get => _routeType;
            set => SetPropertyValue(ref _routeType, value);
        }

        public RouteStatus RouteStatus
        {
            get => _routeStatus;
            set => SetPropertyValue(ref _routeStatus, value);
        }

        public IAsyncDelegateCommand<RouteNodePoiBindable> DeleteCommand { get; set; }

        public IAsyncDelegateCommand DeleteRouteCommand { get; set; }

        public IAsyncDelegateCommand SaveCommand { get; set; }

        public IAsyncDelegateCommand RefreshWaypointsCommand { get; set; }

        public IAsyncDelegateCommand ChooseBikeCommand { get; set; }

        public IAsyncDelegateCommand ChooseWalkingCommand { get; set; }

        /// <summary>
        /// Each read of this property builds a new command. A tap appends the tapped pin's point to
        /// Waypoints and starts route generation without awaiting it; unknown tags are ignored and
        /// any exception is swallowed without feedback.
        /// </summary>
        public Command<PinClickedEventArgs> PinClickedCommand => new Command<PinClickedEventArgs>(
            args =>
            {
                if(this.IsBusy)
                {
                    return;
                }

                try
                {
                    // Unboxes the tag as a Guid, matching the Ids that SetWaypoints and
                    // RefreshWaypoints store in Tag.
                    var idRoute = ((Guid)args.Pin.Tag);

                    var waypoint = _allWaypoints.FirstOrDefault(c => c.Id == idRoute);

                    if(waypoint == null)
                    {
                        return;
                    }

                    Waypoints.Add(new RouteNodePoiBindable() { RouteNodePoi = waypoint });

                    EmptyWaypoint = !Waypoints.Any();

                    // Must be set before GenerateRoute, which reads the flag and resets it as its
                    // first step.
                    _lastWaypointAdded = true;
                    GenerateRoute();
                }
                catch(Exception)
                {
                }
            }
        );
        public CreatePersonalRouteViewModel( IDialogs dialogs, IPersonalRouteLogic personalRouteLogic, ITranslator translator,
             IGeolocationLogic geolocationLogic, IAppSettings settings)
        {
            _dialogs = dialogs;
            _personalRouteLogic = personalRouteLogic;
            _translator = translator;
            _geolocationLogic = geolocationLogic;
            _settings = settings;

            // InitProperties is empty; InitCommand creates every command property bound by the
            // view.
            InitProperties();
            InitCommand();

            // Map appearance comes from settings here, and OnResume loads it again.
            CurrentMapStyle = MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly, _settings);
            CurrentMapType = MapHelper.GetMapType(_settings);
        }

        public override async Task OnAppearing()
        {
            // The analytics event is sent on every appearance, before the once-only check.
            Analytics.TrackEvent("Create personal Route OnAppearing", new Dictionary<string, string>
            {
                { "timeutc", DateTime.UtcNow.ToString() },
                { "DeviceId", CoreInit.InstallId }
            });

            if(!_onceOnAppearing)
            {
                return;
            }

            IsBusy = true;

            // Choose mode shows the route-type choice; ChooseRouteMode turns it off after
            // waypoints load.
            ChooseMode = true;

            _onceOnAppearing = false;

            IsBusy = false;
        }

        /// <summary>
        /// Gets a position (a fixed fallback if location fails), loads waypoint pins for the
        /// current RouteType around it, and zooms to a 2 km radius. Only LogicException is caught
        /// here.
        /// </summary>
        public async Task LoadWaypoints()
        {
            IsBusy = true;

            try
            {
                var position = await CurrentGPSLocation();

                // Enables showing the user's position on the map once a location has been
                // requested.
                ShowPosition = true;
                await SetWaypoints(position, RouteType);

                MoveToRegionRequest.MoveToRegion(
                    MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromKilometers(2)), true);

            }
            catch(LogicException ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }

            IsBusy = false;
        }

        private void InitProperties()
        {

        }

        private void InitCommand()
        {
            DeleteCommand = new AsyncDelegateCommand<RouteNodePoiBindable>(DeleteWaypoint);
            // Passing true clears every waypoint and resets all their pins, instead of only
            // dropping the drawn route.
            DeleteRouteCommand = new AsyncDelegateCommand(async () =>
            {
                await ClearRoute(true);
            });
            SaveCommand = new AsyncDelegateCommand(Save);
            RefreshWaypointsCommand = new AsyncDelegateCommand(RefreshWaypoints);
            ChooseWalkingCommand = new AsyncDelegateCommand(async () =>
            {
                await ChooseRouteMode(RouteType.MTBWalking);
            });
            ChooseBikeCommand = new AsyncDelegateCommand(async () =>
            {
                await ChooseRouteMode(RouteType.Bike);
            });
        }

        /// <summary>
        /// RouteType is set before loading because SetWaypoints queries points for that type.
        /// </summary>
        private async Task ChooseRouteMode(RouteType routeMode)
        {
            RouteType = routeMode;
            await LoadWaypoints();
            ChooseMode = false;
        }

        //show route
        private async Task GenerateRoute()
        {
            // Status is derived from the count before any failure removal below, and the flag is
            // copied and reset so the next call starts clear.
            SetRouteStatus();
            var removeLastOnFailure = _lastWaypointAdded;
            _lastWaypointAdded = false;

            try
            {
                IsBusy = true;

                // With fewer than two points there is nothing to route. A single point is labelled
                // as the start, and ClearRoute without clearAll drops the polyline and totals but
                // keeps the point and its highlighted pin.
                if(Waypoints.Count <= 1)
                {
                    if(Waypoints.Count == 1)
                    {
                        Waypoints[0].DistanceString =_translator.Get("StartingPoint");
                    }

                    await ClearRoute();

                    return;
                }

                var startLocation = Waypoints[Waypoints.Count - 2];
                var endLocation = Waypoints.LastOrDefault();

                if(endLocation == null)
                {
                    return;
                }

                // Coordinates are [longitude, latitude] pairs in Waypoints order; three waypoints
                // give three pairs and, per SetWaypointsDistances, one segment per consecutive
                // pair.
                var geometryService = new GeometryServiceObject();
                geometryService.Coordinates = new List<List<double>>();

                foreach (var waypoint in Waypoints)
                {
                    geometryService.Coordinates.Add(new List<double> {waypoint.RouteNodePoi.Longitude, waypoint.RouteNodePoi.Latitude});
                }

                var directions = await _personalRouteLogic.GetRouteDirections(geometryService, RouteType);

                // Seconds are truncated to a whole number, so 754.9 becomes 00:12:34.
                DurationRoute = new TimeSpan(0,0,(int)directions.DurationInSeconds);
                // Stored as meters; Save casts the raw field to RouteLengthMeters.
                LengthRoute = directions.Distance;

                // Highlights the newly reached end point's pin (the true argument), with
                // Electrical as the icon type when the point has none.
                var marker = Pins.FirstOrDefault(c => c.Tag.ToString() == endLocation.RouteNodePoi.Id.ToString());
                if(marker != null)
                {
                    var lastNodePoi = Waypoints.LastOrDefault()?.RouteNodePoi;

                    string nodeNumber = lastNodePoi?.NodeNumber;
                    RouteType routeType = lastNodePoi?.RouteType ?? RouteType.Electrical;
                    marker.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>()
                        .GetWaypoint(nodeNumber, true, routeType));
                }

                SetWaypointsDistances(directions);

                // Drawing runs on the main thread and is not awaited here, so IsBusy can turn
                // false before the polyline appears.
                MainThread.BeginInvokeOnMainThread(async () => await MapHelper.AddRouteFromCoordinates(Polylines, directions, RouteType));

                // Any pin tagged "FinishFlag" is removed after a successful route.
                var existingFlagPin = Pins.FirstOrDefault(p => (p.Tag as string) == "FinishFlag");
                if(existingFlagPin != null)
                    Pins.Remove(existingFlagPin);
            }
            catch(LogicException ex)
            {
                // If this attempt came from adding a point, that point is removed, then the pin of
                // the new last point is highlighted and the logic's own title and message are
                // shown; the previous polyline and totals stay.
                Crashes.TrackError(ex);
                var waypoint = removeLastOnFailure ? Waypoints.LastOrDefault() : null;
                if(waypoint != null)
                    Waypoints.Remove(waypoint);

                var marker = Pins.FirstOrDefault(c => c.Tag.ToString() == Waypoints.LastOrDefault()?.RouteNodePoi.Id.ToString());

                if(marker != null)
                {
                    string nodeNumber = Waypoints.LastOrDefault()?.RouteNodePoi.NodeNumber;
                    RouteType routeType = Waypoints.LastOrDefault()?.RouteNodePoi.RouteType ?? RouteType.Electrical;
                    marker.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>().GetWaypoint(nodeNumber, true, routeType));
                }

                MainThread.BeginInvokeOnMainThread(async () => await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK"));
            }
            catch(Exception ex)
            {
                // Same recovery as above, but with a generic translated failure message because
                // the exception carries no title.
                Crashes.TrackError(ex);
                var waypoint = removeLastOnFailure ? Waypoints.LastOrDefault() : null;
                if(waypoint != null)
                    Waypoints.Remove(waypoint);

                var marker = Pins.FirstOrDefault(c => c.Tag.ToString() == Waypoints.LastOrDefault()?.RouteNodePoi.Id.ToString());

                if(marker != null)
                {
                    string nodeNumber = Waypoints.LastOrDefault()?.RouteNodePoi.NodeNumber;
                    RouteType routeType = Waypoints.LastOrDefault()?.RouteNodePoi.RouteType ?? RouteType.Electrical;
                    marker.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>().GetWaypoint(nodeNumber, true, routeType));
                }

                MainThread.BeginInvokeOnMainThread(async () => await _dialogs.ShowDialog(_translator.Get("CreateRouteFailed"), _translator.Get("TryAgain"), null, "OK"));
            }
            finally
            {
                // Runs on every path, including the early returns for short lists.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Maps count to status: 0 gives None, 1 gives FirstStage, 2 or more gives Editing.
        /// </summary>
        private void SetRouteStatus()
        {
            if(Waypoints.Count < 1)
            {
                RouteStatus = RouteStatus.None;
                return;
            }

            if(Waypoints.Count == 1)
            {
                RouteStatus = RouteStatus.FirstStage;
                return;
            }

            RouteStatus = RouteStatus.Editing;
        }

        /// <summary>
        /// Waypoint i (from 1) shows the distance of segment i-1, the leg ending at it, in
        /// kilometers with one decimal; 1234 m becomes "1.2 km". Waypoints without a matching
        /// segment keep their old label.
        /// </summary>
        private void SetWaypointsDistances(CoordinatesPersonalRoute coordinatesPersonalRoute)
        {
            for(int i = 0; i < Waypoints.Count; i++)
            {
                if(i == 0)
                {
                    Waypoints[0].DistanceString = _translator.Get("StartingPoint");
                }
                else if(coordinatesPersonalRoute.Segments.Count >= i)
                {
                    // The F1 format follows the current culture, so the decimal separator can be a
                    // comma.
                    Waypoints[i].DistanceString = $"{(coordinatesPersonalRoute.Segments[i - 1].Distance / 1000):F1} km";
                }
            }
        }

        /// <summary>
        /// By default keeps the waypoints and re-highlights the last one's pin; with clearAll every
        /// waypoint pin goes back to its unselected icon and the list is emptied. Both modes zero
        /// the totals and remove all polylines.
        /// </summary>
        private async Task ClearRoute(bool clearAll = false)
        {
            if(!clearAll)
            {
                var waypointMarker = Pins.FirstOrDefault(c => c.Tag.ToString() == Waypoints.LastOrDefault()?.RouteNodePoi.Id.ToString());

                if(waypointMarker != null)
                {
                    string nodeNumber = Waypoints.LastOrDefault()?.RouteNodePoi.NodeNumber;
                    RouteType routeType = Waypoints.LastOrDefault()?.RouteNodePoi.RouteType ?? RouteType.Electrical;
                    waypointMarker.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>()
                        .GetWaypoint(nodeNumber, true, routeType));
                }
                
            }
            else
            {
                foreach(var wp in Waypoints)
                {
                    var waypointMarker = Pins.FirstOrDefault(c => c.Tag.ToString() == wp.RouteNodePoi.Id.ToString());

                    if(waypointMarker != null)
                    {
                        waypointMarker.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>()
                            .GetWaypoint(wp.RouteNodePoi.NodeNumber, false, wp.RouteNodePoi.RouteType));
                    }
                }

                Waypoints.Clear();
            }

            DurationRoute = default;
            LengthRoute = 0;
            Polylines.Clear();
        }

        private async Task DeleteWaypoint(RouteNodePoiBindable arg)
        {
            // A point can be in the list several times, so its pin is unselected only when this is
            // its last occurrence.
            if(Waypoints.Count(c => c.RouteNodePoi.Id == arg.RouteNodePoi.Id) == 1)
            {
                var waypointMarker = Pins.FirstOrDefault(c => c.Tag.ToString() == arg.RouteNodePoi.Id.ToString());

                if(waypointMarker != null)
                    waypointMarker.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>().GetWaypoint(arg.RouteNodePoi.NodeNumber, false, arg.RouteNodePoi.RouteType));
            }

            // Remove takes the given item instance; GenerateRoute then redraws, with
            // _lastWaypointAdded false so a failure removes nothing more.
            Waypoints.Remove(arg);

            await GenerateRoute();
        }

        /// <summary>
        /// Encodes the first polyline's positions with RouteHelper.Encode (null when there is no
        /// line), packages waypoints, duration and length into a Route, and pushes the save page
        /// built around a container-resolved SavePersonalRouteViewModel.
        /// </summary>
        private async Task Save()
        {
            IsBusy = true;

            try
            {
                var encodedString = Polylines.FirstOrDefault()?.Positions != null ? RouteHelper.Encode(Polylines.FirstOrDefault()?.Positions) : null;

                var route = new Route
                {
                    EncodedData = encodedString,
                    RouteNodePois = Waypoints.Select(c => c.RouteNodePoi).ToList(),
                    Duration = DurationRoute,
                    RouteLengthMeters = (int) _lengthRoute
                };

                var svModel = CoreInit.Container.Resolve<SavePersonalRouteViewModel>();

                route.RouteType = RouteType;
                svModel.Route = route;

                await Navigation.PushAsync(ViewFactory.Instance.CreatePage(svModel));
            }
            catch(LogicException ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
            
        }

        /// <summary>
        /// Replaces all pins, including those of chosen waypoints, with unselected pins for points
        /// near the position and of the given type. Icons are fetched one after another, and the
        /// list is stored only after every pin is added.
        /// </summary>
        private async Task SetWaypoints(Position position, RouteType routeType)
        {
            Pins.Clear(); 

            var waypoints = await _personalRouteLogic.GetWaypoints(position.Latitude, position.Longitude, routeType);

            foreach (RouteNodePoi waypoint in waypoints)
            {
                Pins.Add(new Pin()
                {
                    Position = new Position(waypoint.Latitude, waypoint.Longitude),
                    Label = string.Empty,
                    Tag = waypoint.Id,
                    Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>()
                        .GetWaypoint(waypoint.NodeNumber, false, waypoint.RouteType))
                });
            }

            _allWaypoints = waypoints;
        }

        /// <summary>
        /// Reloads points around the camera target, then gives each chosen waypoint a highlighted
        /// pin again, adding one when the reload no longer returns that point, so the built route
        /// stays marked. Returns at once while busy.
        /// </summary>
        private async Task RefreshWaypoints()
        {
            if(IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
            // Reads CurrentCameraPosition.Target, so the map must have reported a camera position
            // before this runs.
            await SetWaypoints(CurrentCameraPosition.Target, RouteType);

            foreach(var waypoint in Waypoints)
            {
                var wp = Pins.FirstOrDefault(c => c.Tag.ToString() == waypoint.RouteNodePoi.Id.ToString());

                if(wp == null)
                {
                    Pins.Add(new Pin()
                    {
                        Position = new Position(waypoint.RouteNodePoi.Latitude, waypoint.RouteNodePoi.Longitude),
                        Label = string.Empty,
                        Tag = waypoint.RouteNodePoi.Id,
                        Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>()
                            .GetWaypoint(waypoint.RouteNodePoi.NodeNumber, true, waypoint.RouteNodePoi.RouteType))
                    });
                }
                else
                {
                    wp.Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>()
                        .GetWaypoint(waypoint.RouteNodePoi.NodeNumber, true, waypoint.RouteNodePoi.RouteType));
                }
            }

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns the device position. On a LogicException it records an analytics event, shows
        /// either a permission alert or a plain dialog, and falls through to a fixed position.
        /// </summary>
        private async Task<Position> CurrentGPSLocation()
        {
            IsBusy = true;
            try
            {
                var position = await _geolocationLogic.GetCurrentLocation();

                return new Position(position.Latitude, position.Longitude);
            }
            catch(LogicException exception)
            {
                var properties = new Dictionary<string, string>
                {
                    { "Title", exception.Title },
                    { "Message", exception.Message }
                };
                Analytics.TrackEvent("GetLocationFailure", properties);

                // The permission case is recognized by comparing the exception title with the
                // translated "LocationNotAllowed" text.
                if(exception.Title == _translator.Get("LocationNotAllowed"))
                {
                    var resultLocationRequest = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(exception.Title, exception.Message,
                        _translator.Get("Ok"), _translator.Get("AllowLocation"));

                    // DisplayAlert returns false for the cancel button, which here is
                    // "AllowLocation", so that choice opens the device settings.
                    if(!resultLocationRequest)
                        TryOpenSettings();
                }
                else
                {
                    await _dialogs.ShowDialog(exception.Title, exception.Message, _translator.Get("Ok"), "OK");
                }
            }

            // Reached only after a failed location request, so LoadWaypoints then centers and
            // loads pins around this fixed point.
            return new Position(53.219383, 6.566502);
        }

        /// <summary>
        /// Asks the platform helper to open the settings; any failure is only reported to Crashes.
        /// </summary>
        private static void TryOpenSettings()
        {
            try
            {
                DependencyService.Get<IPlatformHelper>().OpenSettings();
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
