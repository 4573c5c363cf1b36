/*
 * Ties a Google map to a carousel of point-of-interest cards. The constructor picks card
 * templates, swaps the built-in zoom and compass controls for a custom compass image, hooks camera
 * events and centers the map. ScrollTo is handed to the shared map control model when the binding
 * context changes. While a programmatic scroll runs, _disableScroll stops the carousel's Scrolled
 * events from overwriting _currentIndex until the timer's OnPassed clears it. Otherwise each
 * Scrolled event works out the centered card and pushes it into SelectedItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LayersAppV3.Controls;
using LayersAppV3.Core;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Utilities;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace LayersAppV3.Views.Map
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapView : ContentView
    {
        private bool _boundsSet;
        /// <summary>
        /// Clears _disableScroll when it passes; every Reset call with MillisecondScrollDelay
        /// schedules that again.
        /// </summary>
        private readonly Timer _timer = new Timer();
        private const int MillisecondScrollDelay = 500;
        /// <summary>
        /// Nullable, so the first Scrolled event always counts as an index change.
        /// </summary>
        private double? _currentIndex;
        private bool _disableScroll;
        /// <summary>
        /// The integer part of the last accepted camera zoom, used to act only when the whole zoom
        /// level changes.
        /// </summary>
        private int zoomLevel;

        public MapView()
        {
            InitializeComponent();
            // The POI cards are PoiFrames: the route line runs right from the first card, through the middle ones and
            // left into the last; the first card also offers navigation to it.
            var selector = (TemplateSelectors.PoiCarouselTemplateSelector)Resources["PoiCarouselTemplateSelector"];
            selector.FirstTemplate = CreateNavigablePoiTemplate();
            selector.MiddleTemplate = CreatePoiTemplate();
            selector.LastTemplate = CreateLeftUnderlinedPoiTemplate();
            selector.NormalTemplate = CreatePlainPoiTemplate();
            selector.EmptyTemplate = CreateEmptyTemplate();
            TheMap.UiSettings.ZoomControlsEnabled = false;
            TheMap.UiSettings.CompassEnabled = false;
            TheMap.CameraMoving += TheMap_CameraMoving;
            TheMap.CameraIdled += TheMap_CameraIdled;
            // Starts on a fixed position with a 150 km radius.
            TheMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(52.439217, 5.727817), Distance.FromKilometers(150)), true);
            _timer.OnPassed += (sender, args) => _disableScroll = false;
        }

        private void ScrollTo(int index)
        {
            _disableScroll = true;

            // The animated scroll raises Scrolled events, which the flag set above makes
            // CollectionView_Scrolled skip.
            carouselView.ScrollTo(index, animate: true);
            _currentIndex = index;

            _timer.Reset(MillisecondScrollDelay);
        }

        public void MapOnAppearing()
        {
            DependencyService.Get<IScreenManager>().ToSensorOrientation(AppScreenOrientation.SensorLandscape);
        }

        private void TheMap_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            // Fractional zoom changes inside the same whole level are ignored.
            if (zoomLevel != (int) TheMap.CameraPosition.Zoom)
            {
                // Past the cap, the camera is animated back to _backToZoomLevel on the same target
                // with rotation 0 over 250 ms.
                if (TheMap.CameraPosition.Zoom > _maxZoomLevel)
                {
                    zoomLevel = _maxZoomLevel;
                    TheMap.AnimateCamera(
                        CameraUpdateFactory.NewCameraPosition(new CameraPosition(TheMap.CameraPosition.Target,
                            _backToZoomLevel, 0)), TimeSpan.FromMilliseconds(250));
                }
                else
                {
                    zoomLevel = (int) TheMap.CameraPosition.Zoom;
                }
            }
        }

        private void TheMap_CameraMoving(object sender, CameraMovingEventArgs e)
        {
            // A bearing strictly between -1 and 1 is treated as north, so the compass hides.
            if (e.Position.Bearing > -1 && e.Position.Bearing < 1)
            {
                Compas.IsVisible = false;
            }
            else
            {
                Compas.IsVisible = true;
                // Counter-rotated so the needle keeps pointing north, e.g. bearing 45 gives
                // rotation -45.
                Compas.Rotation = -e.Position.Bearing;
            }
        }

        public void CompasPressed(object sender, EventArgs e)
        {
            TheMap.IsTracking = false;
            var cam = TheMap.CameraPosition;

            // Keeps target and zoom and only turns rotation back to 0.
            TheMap.AnimateCamera(
                CameraUpdateFactory.NewCameraPosition(new CameraPosition(cam.Target, cam.Zoom, 0)),
                TimeSpan.FromMilliseconds(250));

            Compas.IsVisible = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Zero-width layout passes are skipped, and only the first real width is stored; later
            // resizes leave WidthOfPage unchanged.
            if (width < 1 || _boundsSet)
                return;

            WidthOfPage = width;
            Console.WriteLine(width);
            _boundsSet = true;
        }

        public double WidthOfPage
        {
            get => (double) GetValue(WidthOfPageProperty);
            set => SetValue(WidthOfPageProperty, value);
        }

        public int CollectionViewIndexPoi
        {
            get => (int) GetValue(CollectionViewIndexPoiProperty);
            set => SetValue(CollectionViewIndexPoiProperty, value);
        }

        private static void OnCollectionViewIndexPoiChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var mapView = (MapView) bindable;
                var indexpPoi = (int) newValue;

                ApplyCollectionViewIndexPoi();
            }
            catch (Exception e)
            {
                // Cast failures are reported to App Center instead of being thrown out of the
                // property-change callback.
                Crashes.TrackError(e);
            }
        }

        private static void ApplyCollectionViewIndexPoi()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Lets the view model drive the carousel through this view's ScrollTo.
            CoreInit.LayersViewModelInstance.MapControlModel.ScrollTo = ScrollTo;
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (_disableScroll)
            {
                // Each event during a programmatic scroll pushes the timer back, so the flag stays
                // set while the animation keeps reporting.
                _timer.Reset(MillisecondScrollDelay);
                return;
            }

            // Android derives the centered card from the visible range; other platforms use
            // CenterItemIndex directly.
            var index = Device.RuntimePlatform == Device.Android
                ? GetIndexForAndroid(e)
                : e.CenterItemIndex;

            if (_currentIndex != index)
            {
                _currentIndex = index;
                //My workaround to set the occluded labels correctly.... yes it sucks...
                carouselView.SelectedItem = _currentIndex;
            }
        }

        /// <summary>
        /// With two cards visible at the start or end of the list, that edge card is taken;
        /// otherwise the card before the last visible one. For example, if cards 3 to 5 are
        /// visible, the result is 4.
        /// </summary>
        private int GetIndexForAndroid(ItemsViewScrolledEventArgs e)
        {
            int index;
            var difference = e.LastVisibleItemIndex - e.FirstVisibleItemIndex;
            var list = ((IEnumerable<object>) carouselView.ItemsSource).ToList();

            if (difference == 1 && e.FirstVisibleItemIndex == 0)
                index = 0;
            else if (difference == 1 && e.LastVisibleItemIndex == list.Count() - 1)
                index = list.Count() - 1;
            else
                index = e.LastVisibleItemIndex - 1;

            //Hack that seems to cause sh** behaviors: When you have two of them, then they don't get set correctly.
            //This results in the view having the wrong Textures compared to the PointOfInterest.
            if (list.Count == 2)
                index = e.HorizontalOffset > WidthOfPage / 2 ? 1 : 0;

            return index;
        }
    }
}
