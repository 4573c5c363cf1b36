/*
 * Keeps a carousel and a two-way bindable index in step, and records the page width once. When the
 * bound index changes, the carousel scrolls to that item and ignores touch until a Scrolled event
 * reports that same item at the center. While no such scroll is pending, user scrolling writes the
 * center item back into the index.
 */
using System;
using System.Dynamic;
using System.Net.NetworkInformation;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Map = Xamarin.Forms.GoogleMaps.Map;
using Pin = Xamarin.Forms.GoogleMaps.Pin;

namespace LayersAppV3.Pages.PersonalPoi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalPoiMapPage : BasePage
    {
        public static readonly BindableProperty CollectionViewIndexPoiProperty =
            BindableProperty.Create("CollectionViewIndexPoi", typeof(int), typeof(LayersAppV3.Views.Map.MapView), 0,
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnCollectionViewIndexPoiChanged);
        
        public static readonly BindableProperty WidthOfPageProperty =
            BindableProperty.Create("WidthOfPage", typeof(double), typeof(PersonalPoiMapPage), default(double),
                defaultBindingMode: BindingMode.TwoWay);

        private bool _boundsSet = false;
        /// <summary>
        /// -1 means no programmatic scroll is pending; any other value is the index the carousel is
        /// being scrolled to.
        /// </summary>
        private int _newValueOfIndex = -1;

        public PersonalPoiMapPage()
        {
            InitializeComponent();
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {            
            #region attched docs
            //https://github.com/xamarin/Xamarin.Forms/issues/6037#issuecomment-542663214
            //https://github.com/xamarin/Xamarin.Forms/issues/5821
            #endregion
            
            //don't touch the code                     
            if (_newValueOfIndex == -1)
            {
                // When the value differs, setting the property raises
                // OnCollectionViewIndexPoiChanged, which starts a centering scroll to this same
                // index.
                CollectionViewIndexPoi = e.CenterItemIndex;
                System.Console.WriteLine($"this -> {e.CenterItemIndex}");
            }
            else if (_newValueOfIndex == e.CenterItemIndex)
            {
                // The pending scroll has reached its target, so touch input comes back and user
                // scrolls are tracked again; events for other indices while a scroll is pending
                // are ignored.
                carouselView.InputTransparent = false;
                _newValueOfIndex = -1;
                System.Console.WriteLine($"Or this -> {e.CenterItemIndex} ---- {_newValueOfIndex}");
            }
        }

        public int CollectionViewIndexPoi
        {
            get => (int) GetValue(CollectionViewIndexPoiProperty);
            set => SetValue(CollectionViewIndexPoiProperty, value);
        }

        static void OnCollectionViewIndexPoiChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Errors are reported to App Center instead of escaping from the property-changed
            // callback.
            try
            {
                PersonalPoiMapPage personalPoiMapPage = (PersonalPoiMapPage) bindable;
                int value = (int) newValue;
                personalPoiMapPage.ApplyCollectionViewIndexPoi(value);
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        private void ApplyCollectionViewIndexPoi(int value)
        {
            _newValueOfIndex = value;
            // Input stays blocked until CollectionView_Scrolled sees this index as the center
            // item.
            carouselView.InputTransparent = true;
            carouselView.ScrollTo(value,position:ScrollToPosition.Center);
        }

        public double WidthOfPage
        {
            get
            {
                return (double) GetValue(WidthOfPageProperty);
            }
            set
            {
                SetValue(WidthOfPageProperty, value);
            }
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Width is recorded only once, from the first allocation at least 1 wide; smaller
            // values, such as those before layout, are skipped.
            if (width < 1 || _boundsSet) return;
            
            WidthOfPage = width;
            _boundsSet = true;
            
        }
        
        private void DropdownSelctionTapped(object sender, EventArgs e)
        {
            // Tapping the dropdown moves focus to the message options picker.
            pickerMessageOptions.Focus();
        }
        

    }
}
