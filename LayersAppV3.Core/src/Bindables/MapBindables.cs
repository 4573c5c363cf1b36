/*
 * Gathers the map screen's bindable state: the POIs shown and the selected one, the map style, the
 * visible region, route and user-location flags, carousel state, cell widths and quiz settings.
 * Almost every property uses a backing field set through SetPropertyValue; Polylines is the
 * exception.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Mvvm;
using LayersDTO;
using Xamarin.Forms.GoogleMaps;
using System.Collections.ObjectModel;

namespace LayersAppV3.Core.Bindables
{
    public class MapBindables : BindableBase
    {
        /// <summary>
        /// The carousel starts visible and route display starts off, and there is no visible region
        /// until one is assigned.
        /// </summary>
        private bool carouselVisible = true;
        private bool useAnimation = true;
        private double widthOfCell;
        private double widthOfLayerRow;
        private PoiBindable selectedPoi;
        private ObservableRangeCollection<PoiBindable> poiBindables;
        private MapStyle currentMapStyle;
        /// <summary>
        /// QuizSettings is created along with the instance, so it is never null unless a caller
        /// sets it to null.
        /// </summary>
        private QuizBindable quizSettings = new QuizBindable();
        private bool showUserOnMap;
        private bool showRoute = false;
        private MapSpan visibleRegion = null;
        private int carouselIndexLayer;

        public double WidthOfCell { get => widthOfCell; set => SetPropertyValue(ref widthOfCell, value); }
        public double WidthOfLayerRow { get => widthOfLayerRow; set => SetPropertyValue(ref widthOfLayerRow, value); }
        
        public PoiBindable SelectedPoi { get => selectedPoi; set => SetPropertyValue(ref selectedPoi, value); }
        public ObservableRangeCollection<PoiBindable> PoiBindables { get => poiBindables; set => SetPropertyValue(ref poiBindables, value); }

        public MapStyle CurrentMapStyle { get => currentMapStyle; set => SetPropertyValue(ref currentMapStyle, value); }
        public bool CarouselVisible { get => carouselVisible; set => SetPropertyValue(ref carouselVisible, value); }
        public bool UseAnimation { get => useAnimation = true; set => SetPropertyValue(ref useAnimation, value); }

        public bool ShowUserOnMap { get => showUserOnMap; set => SetPropertyValue(ref showUserOnMap, value); }

        public QuizBindable QuizSettings { get => quizSettings; set => SetPropertyValue(ref quizSettings, value); }

        public bool ShowRoute { get => showRoute; set => SetPropertyValue(ref showRoute, value); }
        public MapSpan VisibleRegion { get => visibleRegion; set => SetPropertyValue(ref visibleRegion, value); }
        /// <summary>
        /// Polylines has no initializer, so it stays null until assigned, and replacing it bypasses
        /// SetPropertyValue; changes to its items are still observable through
        /// ObservableCollection.
        /// </summary>
        public ObservableCollection<Polyline> Polylines { get; set; }
        public int CarouselIndexLayer { get => carouselIndexLayer; set => SetPropertyValue(ref carouselIndexLayer, value); }
    }
}
