/*
 * Shows one personal route on a map and can hand it over to the app's main map. The caller must
 * set Route before the page appears. When it appears, the route's encoded path is decoded into
 * polylines and a pin is built for each waypoint, and the map is then moved to fit the pins. Map
 * style and type are read from app settings at construction. LoadMapLayerCommand closes every
 * modal page, switches the app to the main map and passes the route, converted into a Layer marked
 * as a personal route, to the shared layers view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersDTO;
using LayersDTO.PersonalRoute;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Position = Xamarin.Forms.GoogleMaps.Position;
using Route = LayersDTO.PersonalRoute.Route;

namespace LayersAppV3.Core.ViewModels.PersonalRoutes
{
    public class RouteDetailViewModel : BaseViewModel
    {
        private readonly IDialogs _dialogs;
        private readonly IAppSettings _settings;

        private MapStyle _currentMapStyle;
        public MapStyle CurrentMapStyle
        {
            get => _currentMapStyle;
            set => SetPropertyValue(ref _currentMapStyle, value);
        }

        private MapType _currentMapType;
        public MapType CurrentMapType
        {
            get => _currentMapType;
            set => SetPropertyValue(ref _currentMapType, value);
        }

        public ObservableCollection<Polyline> Polylines { get; set; } = new ObservableCollection<Polyline>();
        public ObservableCollection<Pin> Pins { get; set; } = new ObservableCollection<Pin>();
        /// <summary>
        /// The bound map listens to this request object, so calling MoveToRegion on it moves the
        /// map.
        /// </summary>
        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();

        public IAsyncDelegateCommand LoadMapLayerCommand { get; set; }

        public Route Route { get; set; }

        public RouteDetailViewModel(IDialogs dialogs, IAppSettings settings)
        {
            _dialogs = dialogs;
            _settings = settings;
            InitProperties();
            InitCommand();
        }
        
        /// <summary>
        /// Lines and pins are built at the same time; a failure in either is only tracked, and
        /// IsBusy is reset afterwards because the exception is caught.
        /// </summary>
        public override async Task OnAppearing()
        {
            IsBusy = true;
            try
            {
                await Task.WhenAll(AddRoute(), SetAllPins());
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            IsBusy = false;
        }

        #region Private

        private void InitProperties()
        {
            if (CurrentMapStyle == null)
                CurrentMapStyle = MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly, _settings);
            CurrentMapType = MapHelper.GetMapType(_settings);
        }

        private void InitCommand()
        {
            LoadMapLayerCommand = new AsyncDelegateCommand(LoadMap);
        }

        private async Task LoadMap()
        {
            Analytics.TrackEvent("Open Route Map", new System.Collections.Generic.Dictionary<string, string>
            {
                {"Id", Route.Id},
                {"Name", Route.Name},
            });

            IsBusy = true;

            try
            {
                if (Route != null)
                {
                    _settings.GameCode = "";
                    CoreInit.LayersViewModelInstance.MapSharedBindable.MapActive = true;
                    CoreInit.LayersViewModelInstance.SearchListControl.CollectionViewYOffset = 0;
                    // This detail page and any other modal pages are popped before the "Map"
                    // message is sent, so the main map underneath becomes visible.
                    await PopModalsToRoot();
                    MessagingCenter.Send(this, "Map");
                    
                    // The route's fields are copied into a Layer so the normal layer-loading path
                    // can display it. The image is one of two fixed URLs, chosen by whether the
                    // route type is Car. Duration is converted to whole milliseconds, and the cast
                    // drops any fraction: for example, 1 h 30 min becomes 5,400,000.
                    var mappedLayerRoute = new Layer
                    {
                        IsPersonalRoute = true,
                        Id = Route.Id,
                        Updated = Route.Updated,
                        Description = Route.Description,
                        ShortDescription = Route.ShortDescription,
                        ImageUrl = Route.RouteType == RouteType.Car ? "https://routes-cdn.example/media/route_placeholder.jpg" : "https://routes-cdn.example/media/hiking.jpeg",
                        Published = Route.Published,
                        Name = Route.Name,
                        UserName = "Route",
                        UserId = Route.UserId,
                        EncodedRouteData = Route.EncodedData,
                        RouteLengthMeters = Route.RouteLengthMeters,
                        RouteNodePois = Route.RouteNodePois,
                        RouteType = Route.RouteType,
                        DurationMilliseconds = (long)Route.Duration.TotalMilliseconds
                    };
                    
                    await CoreInit.LayersViewModelInstance.LoadFromDetail(mappedLayerRoute);
                }
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message);
            }

            IsBusy = false;
        }

        private async Task PopModalsToRoot()
        {
            // Pops one page at a time, awaiting each pop, so the count is checked again after
            // every page is removed.
            while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private async Task AddRoute()
        {
            // MapHelper decodes the path using the route type. Polylines is cleared after the
            // await, so a page that appears again replaces its lines instead of adding more; a
            // null result leaves no lines.
            var routes = await MapHelper.GetRouteFromEncode(Route.EncodedData, Route.RouteType);
            Polylines.Clear();

            if (routes != null)
            {
                foreach (var route in routes)
                {
                    Polylines.Add(route);
                }
            }
        }

        private async Task SetAllPins()
        {
            // Pins are built, and the map re-centred, only while the collection is empty, so a
            // page that appears again does not duplicate pins.
            if (Pins?.Count == 0)
            {
                if(Route != null)
                    foreach (var waypoint in Route.RouteNodePois)
                        Pins.Add(new Pin
                        {
                            Position = new Position(waypoint.Latitude, waypoint.Longitude),
                            Label = string.Empty,
                            Tag = waypoint.Id,
                            Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<IWaypointPin>().GetWaypoint(waypoint.NodeNumber, false, waypoint.RouteType))
                        });

                // Fits the map to the span MapHelper computes from the pins; true animates the
                // move.
                MoveToRegionRequest.MoveToRegion(MapHelper.GetPreviewAreaMapSpan(Pins, 0), true);
            }
        }

        #endregion
    }
}
