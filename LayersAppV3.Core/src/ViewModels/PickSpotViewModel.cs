/*
 * Lets the user pick one map spot and an optional radius, then writes both into the shared
 * PersonalPoiBindable. A map tap or Init places the pin, and the selected range entry decides
 * whether a circle of that many meters is drawn around it. MapZoomIn centres the camera on the
 * device's last known location. SaveCommand copies the pin position and radius into the bindable
 * and then pops the modal page. PersonalPoiBindable must be assigned before Init or Save runs.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Theme;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;

namespace LayersAppV3.Core.ViewModels
{
	public class PickSpotViewModel : BaseViewModel
	{
		private readonly ITranslator _translator;
		private readonly IAppSettings _settings;

		/// <summary>
		/// Cached device location that stays null until a lookup returns a value, so MapZoomIn
		/// keeps retrying the lookup on each call until one succeeds.
		/// </summary>
		private Plugin.Geolocator.Abstractions.Position _userPosition;

		#region Properties
		public ObservableCollection<Pin> Pins { get; set; } = new ObservableCollection<Pin>();
		public ObservableCollection<Circle> Circles { get; set; } = new ObservableCollection<Circle>();

		public List<Models.RangeItem> RangeItems { get; set; }

		private int _selectedRangeIndex;
		/// <summary>
		/// Index into RangeItems, so values outside 0..6 throw when the list is indexed. The circle
		/// is redrawn from value before the field is stored, and with no pin only the Range label
		/// changes. For example, index 3 draws a 100 m circle around the first pin, while index 0
		/// (0 m) clears the circle and draws none.
		/// </summary>
		public int SelectedRangeIndex
		{
			get => _selectedRangeIndex;
			set
			{
				if (Pins.Any())
				{
					Circles.Clear();
					var range = RangeItems[value].Meters;

					if (range > 0)
					{
                        var circle = new Circle
                        {
                            IsClickable = false,
                            Center = Pins.First().Position,
                            StrokeColor = Color.FromHex(Colors.POI_STROKE),
                            StrokeWidth = 2,
                            FillColor = Color.FromHex(Colors.POI_FILL),
                            Radius = Distance.FromMeters(RangeItems[value].Meters),
                        };
                        Circles.Add(circle);
                    }
				}

				Range = RangeItems[value].Name;

				SetPropertyValue(ref _selectedRangeIndex, value);
			}
		}

		private string _range;
		public string Range
		{
			get => _range;
			set => SetPropertyValue(ref _range, value);
		}

		public AnimateCameraRequest AnimateCameraRequest { get; } = new AnimateCameraRequest();

		private MapType _currentMapType;
		public MapType CurrentMapType
		{
			get => _currentMapType;
			set => SetPropertyValue( ref _currentMapType, value);
		}

		private bool _isActive;
		public bool IsActive
		{
			get => _isActive;
			set => SetPropertyValue(ref _isActive, value);
		}

		private MapStyle _currentMapStyle;
		public MapStyle CurrentMapStyle
		{
			get => _currentMapStyle;
			set => SetPropertyValue(ref _currentMapStyle, value);
		}

		/// <summary>
		/// Because the property is expression-bodied, each read builds a new Command. A tap
		/// replaces any pin with one at the tapped point and redraws the circle for the current
		/// range, so afterwards Pins holds exactly one pin.
		/// </summary>
		public Command<MapClickedEventArgs> MapTappedCommand => new Command<MapClickedEventArgs>((args) =>
		{
			IsActive = true;
			Pins.Clear();
			Pins.Add(new Pin
			{
				Position = args.Point,
				Label = string.Empty,
				Tag = "Poi",
				Icon = BitmapDescriptorFactory.FromView(ViewFactory.Instance.CreateView(new ViewModels.PersonalPoi.PersonalPoiPoiViewModel(true, MessagePoiType.Sent)))
			});

			Circles.Clear();
			var range = RangeItems[SelectedRangeIndex].Meters;

			if (range > 0)
			{
                var circle = new Circle
                {
                    IsClickable = false,
                    Center = args.Point,
                    StrokeColor = Color.FromHex(Colors.POI_STROKE),
                    StrokeWidth = 2,
                    FillColor = Color.FromHex(Colors.POI_FILL),
                    Radius = Distance.FromMeters(RangeItems[SelectedRangeIndex].Meters),
                };
                Circles.Add(circle);
            }
		});

		public PersonalPoiBindable PersonalPoiBindable { get; set; }

		public IDelegateCommand SaveCommand { get; set; }

		private bool _showPosition;

		public bool ShowPosition
		{
			get => _showPosition;
			set => SetPropertyValue(ref _showPosition, value);
		}

		#endregion

		#region Methods
		public PickSpotViewModel(ITranslator translator, IAppSettings settings)
		{
			_translator = translator;
			_settings = settings;

			InitProperties();
			InitCommand();
			// InitProperties has to run first because this setter indexes RangeItems. Pins is
			// still empty here, so only the Range label is set.
			SelectedRangeIndex = 0;
			CurrentMapStyle ??= MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly, _settings);
			CurrentMapType = MapHelper.GetMapType(_settings);
		}

		/// <summary>
		/// Restores a saved spot by adding a pin and the current range's circle when PositionSet is
		/// true. It reads PersonalPoiBindable without a null check.
		/// </summary>
		public void Init()
		{
			if (PersonalPoiBindable.PositionSet)
			{
				IsActive = true;
				Pins.Add(new Pin
				{
					Position = PersonalPoiBindable.Position,
					Label = string.Empty,
					Tag = "Poi",
					Icon = BitmapDescriptorFactory.FromView(ViewFactory.Instance.CreateView(new ViewModels.PersonalPoi.PersonalPoiPoiViewModel(true, MessagePoiType.Sent)))
				});

				var range = RangeItems[SelectedRangeIndex].Meters;

				if (range > 0)
				{
                    var circle = new Circle
                    {
                        IsClickable = false,
                        Center = Pins.First().Position,
                        StrokeColor = Color.FromHex(Colors.POI_STROKE),
                        StrokeWidth = 2,
                        FillColor = Color.FromHex(Colors.POI_FILL),
                        Radius = Distance.FromMeters(RangeItems[SelectedRangeIndex].Meters),
                    };

                    Circles.Add(circle);
                }
			}
		}

		public async Task MapZoomIn()
		{
			_userPosition ??= await GetLocationOrDefault();

			if (_userPosition != null)
			{
				ShowPosition = true;
				// Zoom level 15 with a 400 ms animation. Nothing moves when no location is known.
				var cameraPosition = new CameraPosition(new Xamarin.Forms.GoogleMaps.Position(_userPosition.Latitude, _userPosition.Longitude), 15.0);
				await AnimateCameraRequest.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition), new System.TimeSpan(0, 0, 0, 0, 400));
			}
		}

		/// <summary>
		/// Returns the last known location or null. Only GeolocationException is caught and
		/// reported to App Center, so other exceptions reach the caller.
		/// </summary>
		private async Task<Plugin.Geolocator.Abstractions.Position> GetLocationOrDefault()
		{
			Plugin.Geolocator.Abstractions.Position position = null;

			try
			{
				position = await CrossGeolocator.Current.GetLastKnownLocationAsync();
			}
			catch (GeolocationException exception)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
			}

			return position;
		}

		private void InitProperties()
		{
			// Entry 0 is the translated unlimited choice with 0 meters, which the circle code
			// treats as no circle. The other entries are radii in meters.
			RangeItems = new List<Models.RangeItem>()
			{
				new Models.RangeItem(_translator.Get("Unlimited"), 0),
				new Models.RangeItem("10m", 10),
				new Models.RangeItem("25m", 25),
				new Models.RangeItem("100m", 100),
				new Models.RangeItem("500m", 500),
				new Models.RangeItem("1km", 1000),
				new Models.RangeItem("5km", 5000)
			};

			Range = _translator?.Get("Unlimited");
		}

		private void InitCommand()
		{
			SaveCommand = new AsyncDelegateCommand(Save);
		}

		/// <summary>
		/// Without a pin, Save does nothing and the page stays open. Otherwise it writes the
		/// radius, the first pin's position and PositionSet = true, which are the fields Init reads
		/// back.
		/// </summary>
		private async Task Save()
		{
			if (Pins.Any())
			{
				PersonalPoiBindable.Radius = RangeItems[SelectedRangeIndex].Meters;
				PersonalPoiBindable.Position = Pins.First().Position;
				PersonalPoiBindable.PositionSet = true;

				await Navigation.PopModalAsync();
			}
		}
		#endregion
	}
}
