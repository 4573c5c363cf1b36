/*
 * Code-behind for a map view that exposes two bindable properties, a page width and the index of
 * the centered carousel item, so the surrounding page can bind to them. Scrolling the carousel
 * stores the centered item's index in CollectionViewIndexPoi, and tapping the compass turns the
 * map camera back to bearing zero.
 */
using System;
using FFImageLoading;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Models.Map;
using LayersAppV3.Core.Services;
using LayersAppV3.Core.Services.Layer;
using LayersAppV3.Core.Services.Map;
using LayersAppV3.Core.Services.Navigation;
using LayersDTO;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace LayersAppV3.Views.Map
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapView : ContentView
    {
        public MapView()
        {
            InitializeComponent();

        }

        public static readonly BindableProperty WidthOfPageProperty =
               BindableProperty.Create("WidthOfPage", typeof(double), typeof(MapView));

        public double WidthOfPage
        {
            get => (double)GetValue(WidthOfPageProperty);
            set => SetValue(WidthOfPageProperty, value);
        }

        public static readonly BindableProperty CollectionViewIndexPoiProperty =
            BindableProperty.Create("CollectionViewIndexPoi", typeof(int), typeof(MapView));

        public int CollectionViewIndexPoi
        {
            get => (int)GetValue(CollectionViewIndexPoiProperty);
            set => SetValue(CollectionViewIndexPoiProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
           
        }

        private void CollectionView_Scrolled(object? sender, ItemsViewScrolledEventArgs e)
        {
            // A negative center index is never stored; instead the carousel is scrolled back to
            // its first item and CollectionViewIndexPoi keeps its previous value.
            if (e.CenterItemIndex < 0)
            {
                carouselView.ScrollTo(0);
                return;
            }
            // Setting the bindable property raises its change notification, so bound consumers see
            // the newly centered item.
            CollectionViewIndexPoi = e.CenterItemIndex;
        }

        private void CompasPressed(object? sender, EventArgs e)
        {
            // Bearing 0 faces the map north, and the compass image is rotated to 0 so it matches
            // the reset camera.
            TheMap.AnimateCamera(CameraUpdateFactory.NewBearing(0));
            Compas.RotateTo(0);
        }
    }
}
