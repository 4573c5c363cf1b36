/*
 * Drives a map page whose search panel slides down from the top over a results list. When the
 * binding context is set, the page hands its open, close and hide actions to the LayersViewModel,
 * so the view model can move the panel itself. One state field records whether the panel is Open,
 * Closed or Gone, and each move sets it before starting 250 ms animations. On iOS, devices
 * matching a model list get a shorter closed offset when the page appears.
 */
using System;
using System.Linq;
using LayersAppV3.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayersPage : BasePage
    {
        private LayersViewModel _vm;
        bool _boundsSet = false;
        /// <summary>
        /// Negative Y offset that keeps the panel above the screen while closed; opening moves the
        /// list down by the same amount, e.g. 290.
        /// </summary>
        private int _swipeViewHeight = -290;
        private SwipeViewState state = SwipeViewState.Closed;
        private string[] _notchlessModels = { "iPhone9", "iPhone10,1", "iPhone10,1", "iPhone10,4",  "iPhone10,5", "iPhone12,8" };
        
        public LayersPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _vm = BindingContext as LayersViewModel;

            // These delegates let the view model open the date picker and close or hide the panel
            // without holding a page reference.
            _vm.OpenDatePicker = DatePicker.Focus;
            _vm.CloseSwipeView = CloseSwipeView;
            _vm.DisappearSwipeView = DisappearSwipeView;
            
        }

        protected override void OnAppearing()
        {
            // A hidden panel is moved off screen again each time the page reappears.
            if (state == SwipeViewState.Gone)
                DisappearSwipeView();
            
            if(Device.RuntimePlatform == "iOS")
            {
                // This is a substring match, so any model name containing a listed entry counts.
                if(_notchlessModels.Any(m => DeviceInfo.Model.Contains(m)))
                {
                    _swipeViewHeight = -275;
                    swipeView.TranslationY = _swipeViewHeight;
                }
            }
            
            base.OnAppearing();
            mapView.MapOnAppearing();
        }

        public void SearchBarTapped(object sender, EventArgs e)
        {
            try
            {
                layerSearchListView.ScrollToTop.Execute(null);
                layerSearchListView.CollectionViewYOffset = 0;
            }
            catch (Exception ex)
            {
                // Scroll errors are reported to App Center instead of escaping the tap handler.
                Crashes.TrackError(ex);
            }
        }

        public void OpenCloseSearchTopSwipe(object sender, EventArgs e)
        {
            // The Gone state matches neither branch, so the toggle does nothing while the panel is
            // hidden.
            if (state == SwipeViewState.Open)
            {
                CloseSwipeView();
            }
            else if(state == SwipeViewState.Closed)
            {
                OpenSwipeView();
            }
        }

        private void OpenSwipeView()
        {
            state = SwipeViewState.Open;
            searchControl.FadeTo(1.0, 250);
            layerSearchListView.TranslateTo(0, -_swipeViewHeight, 250);
            swipeView.TranslateTo(0, 0, 250);
        }

        public void CloseSearchTopSwipe(object sender, EventArgs e)
        {
            CloseSwipeView();
        }

        private void CloseSwipeView()
        {
            state = SwipeViewState.Closed;
            searchControl.FadeTo(0.0, 250);
            swipeView.TranslateTo(0, _swipeViewHeight, 250);
            layerSearchListView.TranslateTo(0, 0, 250);
        }

        public void DisappearSearchTopSwipe(object sender, EventArgs e)
        {
            DisappearSwipeView();
        }

        private void DisappearSwipeView()
        {
            state = SwipeViewState.Gone;
            searchControl.FadeTo(0.0, 250);
            // -500 lies beyond either closed offset, taking the panel fully out of view.
            swipeView.TranslateTo(0, -500, 250);
            layerSearchListView.TranslateTo(0, 0, 250);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            // _boundsSet latches after the first allocation with a real width.
            if (width < 1 || _boundsSet)
                return;
            
            _boundsSet = true;
        }
    }
}
