/*
 * Base view model for a map screen that exposes bindable state: the visible map region, map style,
 * layer, overlays (pins, polylines, circles), a collection of POIs, the selected POI and carousel
 * position. Most properties go through SetPropertyValue, so bindings see changes. Setting
 * WidthOfPage also derives WidthOfCell. CrashTask lets derived classes report a faulted task's
 * error with the install id attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Timers;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm.Interfaces;
using Plugin.Geolocator;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Extensions;
using Color = Xamarin.Forms.Color;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    public class ArMapBaseViewModel : BaseViewModel
    {
        private double _widthOfCell;
        private PoiBindable _selectedPoi;
        private ObservableRangeCollection<PoiBindable> _poiBindables;
        private MapStyle _currentMapStyle;
        private Layer _layer;
        private int _carouselSelectedPoi;
        private bool _newInventoryItem;
        private bool _newLogBookItem;

        private double _widthOfPage = 0;

        public double WidthOfCell
        {
            get => _widthOfCell;
            set => SetPropertyValue(ref _widthOfCell, value);
        }

        public double WidthOfPage
        {
            get => _widthOfPage;
            // Updates WidthOfCell first, so its change notification fires while WidthOfPage still
            // holds the old value. Example: a page width of 400 gives a cell width of 320. Nothing
            // clamps the result, so widths under 80 give a negative cell width.
            set
            {
                WidthOfCell = value - 80;
                SetPropertyValue(ref _widthOfPage, value);
            }
        }

        private MapSpan _visibleRegion = null;

        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            set => SetPropertyValue(ref _visibleRegion, value);
        }

        /// <summary>
        /// Plain auto-properties, unlike the others: replacing the whole collection raises no
        /// change notification, only edits to its contents do.
        /// </summary>
        public ObservableCollection<Polyline> Polylines { get; set; }

        public ObservableCollection<Circle> Circles { get; set; }

        public PoiBindable SelectedPoi
        {
            get => _selectedPoi;

            set => SetPropertyValue(ref _selectedPoi, value);
        }

        public ObservableCollection<Pin> Pins { get; set; }

        public ObservableRangeCollection<PoiBindable> PoiBindables
        {
            get => _poiBindables;
            set => SetPropertyValue(ref _poiBindables, value);
        }

        public MapStyle CurrentMapStyle
        {
            get => _currentMapStyle;
            set => SetPropertyValue(ref _currentMapStyle, value);
        }

        public Layer Layer
        {
            get => _layer;
            // The protected setter limits assigning the layer to this class and derived view
            // models.
            protected set => SetPropertyValue(ref _layer, value);
        }
        #region CarouselViews

        /// <summary>
        /// Holds an index, separate from SelectedPoi; nothing here keeps the two in step.
        /// </summary>
        public int CarouselSelectedPoi
        {
            get => _carouselSelectedPoi;
            set
            {
                SetPropertyValue(ref _carouselSelectedPoi, value);
            }
        }
        public bool NewInventoryItem {
            get => _newInventoryItem;
            set => SetPropertyValue(ref _newInventoryItem, value);
        }
        public bool NewLogBookItem
        {
            get => _newLogBookItem;
            set => SetPropertyValue(ref _newLogBookItem, value);
        }

        #endregion CarouselViews

        #region Functions

        protected static void CrashTask(Task task)
        {
            // Cancelled or successful tasks return here without reporting anything.
            if (!task.IsFaulted) return;

            var properties = new Dictionary<string, string> { { "DeviceId", CoreInit.InstallId }  };

            // Reports only the first inner exception of the task's aggregate exception.
            Crashes.TrackError(task.Exception?.InnerException, properties);
        }

        #endregion Functions

        #region DelegateCommands
        public IAsyncDelegateCommand<PoiBindable> OpenPagesCommand { get; set; }

        #endregion DelegateCommands
    }
}
