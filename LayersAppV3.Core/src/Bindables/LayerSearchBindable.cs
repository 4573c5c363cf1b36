/*
 * Holds the state of a layer search screen: the result list and counts, refresh and loading flags,
 * the query text and place, sort options and a scroll offset. Each property has a backing field
 * and a setter routed through SetPropertyValue, so a view model can replace any of them.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Mvvm;
using LayersDTO;

namespace LayersAppV3.Core.Bindables
{
    public class LayerSearchBindable : BindableBase
    {
        /// <summary>
        /// Layers and sortables start null; a caller has to assign a collection before adding items
        /// to it.
        /// </summary>
        private ObservableRangeCollection<Layer> layers;
        private bool isRefreshing;
        private int itemTreshold;
        private string whatString;
        private bool hasDate;
        private PlaceBindable currentPlace;
        /// <summary>
        /// The offset begins at 9999 rather than zero, and anything that reads it sees that value
        /// until the first assignment.
        /// </summary>
        private double collectionViewYOffset = 9999;
        /// <summary>
        /// ResultsCount and FilterCount are plain integers kept apart from the lists; assigning
        /// Layers does not update ResultsCount.
        /// </summary>
        private int resultsCount;
        private int filterCount;
        private string selectedSort;
        private ObservableRangeCollection<string> sortables;
        private bool resultsLoading = false;

        public ObservableRangeCollection<Layer> Layers { get => layers; set => SetPropertyValue(ref layers, value); }
        public bool IsRefreshing { get => isRefreshing; set => SetPropertyValue(ref isRefreshing, value); }
        public int ItemTreshold { get => itemTreshold; set => SetPropertyValue(ref itemTreshold, value); }
        public string WhatString { get => whatString; set => SetPropertyValue(ref whatString, value); }
        public bool HasDate { get => hasDate; set => SetPropertyValue(ref hasDate, value); }
        public PlaceBindable CurrentPlace { get => currentPlace; set => SetPropertyValue(ref currentPlace, value); }
        public double CollectionViewYOffset { get => collectionViewYOffset; set => SetPropertyValue(ref collectionViewYOffset, value); }
        public int ResultsCount { get => resultsCount; set => SetPropertyValue(ref resultsCount, value); }
        public int FilterCount { get => filterCount; set => SetPropertyValue(ref filterCount, value); }
        public string SelectedSort { get => selectedSort; set => SetPropertyValue(ref selectedSort, value); }
        public ObservableRangeCollection<string> Sortables { get => sortables; set => SetPropertyValue(ref sortables, value); }
        public bool ResultsLoading { get => resultsLoading; set => SetPropertyValue(ref resultsLoading, value); }
    }
}
