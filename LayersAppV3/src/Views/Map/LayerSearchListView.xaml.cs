/*
 * Hosts a scrolling collection view and publishes its vertical scroll position through the
 * bindable CollectionViewYOffset, while PlaceholderListHeight resizes the placeholder box view. On
 * Android the published offset is measured from a baseline that a MessagingCenter reset message
 * captures. A second message scrolls to a requested or remembered index. Neither message is
 * subscribed on iOS, where the raw scroll offset is published unchanged.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.MapSubModels;

namespace LayersAppV3.Views.Map {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LayerSearchListView : ContentView {
        
        public static readonly BindableProperty PlaceholderListHeightProperty = BindableProperty.Create(nameof(PlaceholderListHeight), typeof(double), typeof(LayerSearchListView), 0.0, propertyChanged: OnPlaceholderListHeightChanged);
        
        /// <summary>
        /// Raw vertical offset from the latest scroll event, recorded only on Android; the reset
        /// handler copies it into offsetAtLastReset.
        /// </summary>
        private double latestVerticalMeasure;
        
        /// <summary>
        /// Baseline subtracted on Android so CollectionViewYOffset counts from the last reset
        /// rather than from the list's top.
        /// </summary>
        private double offsetAtLastReset;
        
        private int currentPage;
        
        public static readonly BindableProperty CollectionViewYOffsetProperty = BindableProperty.Create(nameof(CollectionViewYOffset), typeof(double), typeof(LayerSearchListView), 0.0);
        
        public static readonly BindableProperty AnimationBindableProperty = BindableProperty.Create(nameof(AnimationBindable), typeof(AnimationMapBindable), typeof(LayerSearchListView), null);
        
        bool _boundSet;

        public double PlaceholderListHeight { 
            get { return (double)base.GetValue(PlaceholderListHeightProperty); } 
            set { SetValue(PlaceholderListHeightProperty, value); }
        }
        
        private static void OnPlaceholderListHeightChanged(BindableObject bindable, object oldValue, object newValue) {
            // Errors from the casts or from applying the height are reported to App Center and
            // swallowed instead of propagating.
            try {
                var view = (LayerSearchListView)bindable;
                var height = (double)newValue;
                view.ApplyPlaceholderListHeight(height);
            } catch (Exception e) {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }
        
        private void ApplyPlaceholderListHeight(double value) => 
        theBoxView.HeightRequest = value;
        
        public double CollectionViewYOffset { 
            get { return (double)base.GetValue(CollectionViewYOffsetProperty); } 
            set { SetValue(CollectionViewYOffsetProperty, value); }
        }
        
        public AnimationMapBindable AnimationBindable { 
            get { return (AnimationMapBindable)base.GetValue(AnimationBindableProperty); } 
            set { SetValue(AnimationBindableProperty, value); }
        }
        
        public Command ScrollToTop { get; set; }
        
        private int savedIndex = 0;
        
        public LayerSearchListView() {
            InitializeComponent();
            
            // Scrolls to the first item; the null-conditional skips the call when the collection
            // view is absent.
            ScrollToTop = new Command(() => {
                collectionView?.ScrollTo((int)0, position: ScrollToPosition.Start, animate: true);
            });
            // On iOS the constructor stops here, so the messages below are never subscribed and
            // the offset baseline stays zero.
            if (Device.RuntimePlatform == Device.iOS) {
                return;
            }
            MessagingCenter.Subscribe(this, "ResetPageLayersListAndroid", async (LayerSearchListControlModel model) => {
                offsetAtLastReset = latestVerticalMeasure;
                currentPage = 0;
            } );
            MessagingCenter.Subscribe(this, "ScrollPageLayersListAndroid", async (LayersViewModel model, int index) => {
                // An index of -1 replays the last requested index; any other index is remembered
                // for later replays.
                if (index == -1) index = savedIndex; else savedIndex = index;
                await collectionView?.ScrollTo(index, position: ScrollToPosition.Center, animate: true);
                // After centring the target, it scrolls again to the following item.
                await collectionView?.ScrollTo(index + 1, position: ScrollToPosition.Center, animate: true);
                
            } );
        }
        
        #region helper to observe offset from parent collectionView
        
        public void CollectionViewScrolled(object sender, ItemsViewScrolledEventArgs e) {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android) {
                latestVerticalMeasure = e.VerticalOffset;
                // Example: a reset at offset 300 with currentPage 0, followed by a scroll to
                // offset 420, gives 420 - 300 - 0 = 120.
                CollectionViewYOffset = e.VerticalOffset - offsetAtLastReset - currentPage * 50;
            }
            else
                CollectionViewYOffset = e.VerticalOffset;
        }
        
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            // Allocations narrower than one unit are ignored; the flag is set on the first real
            // allocation, and later calls return early.
            if (width < 1 || _boundSet) {
                return;
            }

            _boundSet = true;
        }
        #endregion
    }
}
