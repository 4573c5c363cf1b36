/*
 * Code-behind for an augmented-reality map page that pairs a Google map with a horizontal card
 * carousel. The view model sends "ScrollTo" messages to move the carousel to a card, and user
 * scrolls work out the centred card and select it. A one-shot timer mutes scroll handling while a
 * programmatic scroll runs, and each scroll event in that window pushes the timer back. The map's
 * bearing drives a compass overlay, and pressing the compass turns the map back to north.
 */
using LayersAppV3.Core;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.AugmentedReality
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArMapPage : BasePage
    {
        /// <summary>
        /// Set once, from the first real width the page gets, and used by the Android index logic
        /// to split a two-card carousel at half the page.
        /// </summary>
        public static readonly BindableProperty WidthOfPageProperty = BindableProperty.Create("WidthOfPage", typeof(double), typeof(ArMapPage), 0.0, BindingMode.OneWay);
        public double WidthOfPage { get => (double)GetValue(WidthOfPageProperty); set => SetValue(WidthOfPageProperty, value); }

        /// <summary>
        /// Nullable, so the first scroll always counts as a change and gets selected.
        /// </summary>
        private double? _currentIndex;

        private bool _disableScroll;
        private Timer _timer;
        private const int MillisecondScrollDelay = 500;
        public ArMapPage()
        {
            InitializeComponent();
            TheMap.UiSettings.ZoomControlsEnabled = false;
            TheMap.UiSettings.CompassEnabled = false;
            TheMap.CameraMoving += TheMap_CameraMoving;
            TheMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(52.439217, 5.727817), Distance.FromKilometers(50)), true);

            // The subscription passes this page as the subscriber, so messages are delivered to
            // this instance.
            MessagingCenter.Subscribe<ArMapViewModel, int>(this, "ScrollTo", (_, index) => ScrollTo(index));
        }

        private void ScrollTo(int index)
        {
            // Set before scrolling so the Scrolled events this call raises are ignored instead of
            // changing the selection.
            _disableScroll = true;
            var animate = Device.RuntimePlatform == "Android" ? false : true;
            carouselView.ScrollTo(index, -1, ScrollToPosition.MakeVisible, true);
            _currentIndex = index;
            StartTimer();
        }

        private void StartTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            // The timer is made without a due time, so it does not fire until ResetTimer gives it
            // one. The callback runs on a thread-pool thread, clears the mute flag and releases
            // the timer.
            _timer = new Timer((_) =>
            {
                _disableScroll = false;
                _timer.Dispose();
                _timer = null;
            });
            ResetTimer();
        }

        bool _boundsSet;

        /// <summary>
        /// A bearing strictly between -1 and 1 degrees counts as north and hides the compass.
        /// Otherwise the compass is turned by the negative bearing so it keeps pointing north.
        /// </summary>
        private void TheMap_CameraMoving(object sender, CameraMovingEventArgs e)
        {
            if (e.Position.Bearing > -1 && e.Position.Bearing < 1)
            {
                Compas.IsVisible = false;
            }
            else
            {
                Compas.IsVisible = true;
                Compas.Rotation = -e.Position.Bearing;
            }
        }

        public void CompasPressed(object sender, EventArgs e)
        {
            TheMap.IsTracking = false;
            var pos = TheMap.CameraPosition;
            // Keeps the target and zoom and sets the bearing to 0, animated over 250 ms.
            TheMap.AnimateCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(pos.Target, pos.Zoom, 0)), TimeSpan.FromMilliseconds(250));
            Compas.IsVisible = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Ignores the placeholder sizes below 1 that come before layout.
            if (width < 1) return;
            if (_boundsSet) return;
            WidthOfPage = width;
            _boundsSet = true;
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (_disableScroll)
            {
                // Each muted event moves the deadline back, so scrolling is re-enabled 500 ms
                // after the last event.
                ResetTimer();
                return;
            }

            int index;
            if (Device.RuntimePlatform == "Android")
                index = GetIndexForAndroid(e);
            else
                index = e.CenterItemIndex;

            // Selects only when the index changes, so repeated events for the same card do
            // nothing.
            if (_currentIndex != index)
            {
                _currentIndex = index;
                carouselView.SelectedItem = _currentIndex;
            }
        }

        private void ResetTimer()
        {
            if (_timer == null) return;
            var dueTime = new TimeSpan(0, 0, 0, 0, MillisecondScrollDelay);
            // A period of -1 makes the timer fire once.
            var period = new TimeSpan(0, 0, 0, 0, -1);
            _timer.Change(dueTime, period);
        }

        private int GetIndexForAndroid(ItemsViewScrolledEventArgs e)
        {
            int currentIndex;


            // This is the difference between the last and first visible indexes, not a count. For
            // first 3 and last 5 it gives 2, and the else branch picks 4.
            var itemsVisible = e.LastVisibleItemIndex - e.FirstVisibleItemIndex;

            var itemsSource = ((System.Collections.IEnumerable)carouselView.ItemsSource).Cast<object>().ToList();
            //When only two cards have to be visisble we're hacking the system to be able to scroll

            if (itemsVisible == 1 && e.FirstVisibleItemIndex == 0)
                currentIndex = 0;
            else if (itemsVisible == 1 && e.LastVisibleItemIndex == itemsSource.Count() - 1)
                currentIndex = itemsSource.Count() - 1;
            else
                currentIndex = e.LastVisibleItemIndex - 1;

            // With two cards, the horizontal offset picks the card: past half the page width means
            // card 1, otherwise card 0.
            if (itemsSource.Count == 2)
                currentIndex = e.HorizontalOffset > WidthOfPage / 2 ? 1 : 0;

            return currentIndex;
        }
    }
}
