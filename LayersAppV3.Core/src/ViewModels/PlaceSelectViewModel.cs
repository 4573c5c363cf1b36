/*
 * Lets the user choose a place from a searchable list or use the current GPS position, and hands
 * the choice back through the OnClosePlaceSelect event. OnAppearing loads every place into
 * _allPlaces. TextChanged filters that cached list off the main thread and replaces PlaceNames.
 * Both list and GPS choices go through the SelectedItem setter, which copies the place into
 * CurrentPlace, raises the event and closes the modal.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace LayersAppV3.Core.ViewModels
{
    public class PlaceSelectViewModel : BaseViewModel
    {
        private readonly PlaceLogic _placeLogic;
        private readonly IGeolocationLogic _geolocationLogic;

        private IEnumerable<Place> _allPlaces;
        private readonly ITranslator _translator;
        public System.EventHandler<PlaceBindable> OnClosePlaceSelect;

        public IAsyncDelegateCommand TextChangedCommand { get; set; }
        public ICommand CurrentGPSLocationCommand { get; set; }
        public Command<Entry> ClearTextCommand { get; set; }
        public IAsyncDelegateCommand CancelCommand { get; set; }

		private Place selectedItem;
        /// <summary>
        /// CurrentPlace is created when missing and is overwritten only for a non-null value, so a
        /// null selection still raises the event with the old place. _closing is only ever set to
        /// true in this class, so each instance raises the event and closes once; later selections
        /// just update CurrentPlace.
        /// </summary>
        public Place SelectedItem
        {
            get => selectedItem;
            set
            {
				SetPropertyValue(ref selectedItem, value);

				CurrentPlace ??= new PlaceBindable();

				if (value != null)
				{
					CurrentPlace.Id = value.Id;
					CurrentPlace.Name = value.Name;
					CurrentPlace.Latitude = value.Latitude;
					CurrentPlace.Longitude = value.Longitude;
				}

				if (!_closing)
				{
					_closing = true;
					OnClosePlaceSelect?.Invoke(this, CurrentPlace);
					CloseModalCommand.Execute();

				}

			}
        }

        private string placeSearchText;
        public string PlaceSearchText
        {
            get => placeSearchText;
            set => SetPropertyValue(ref placeSearchText, value);
        }

        private ObservableRangeCollection<Place> placeNames;
        public ObservableRangeCollection<Place> PlaceNames
        {
            get => placeNames;
            set => SetPropertyValue(ref placeNames, value);
        }

        private int collectionViewOpacity;
        public int CollectionViewOpacity
        {
            get => collectionViewOpacity;
            set => SetPropertyValue(ref collectionViewOpacity, value);
        }

        private PlaceBindable currentPlace;
        public PlaceBindable CurrentPlace
        {
            get => currentPlace;
            set => SetPropertyValue(ref currentPlace, value);
        }

		private bool _closing = false;

        public PlaceSelectViewModel(ITranslator translator, IGeolocationLogic geolocationLogic, ILocalDataContext localDataContext, IPlaceDataContext placeDataContext)
        {
            _geolocationLogic = geolocationLogic;

			TextChangedCommand = new AsyncDelegateCommand(TextChanged);
			CurrentGPSLocationCommand = new Command(async () => await CurrentGpsLocation());
			ClearTextCommand = new Command<Entry>(ClearText);
			CancelCommand = new AsyncDelegateCommand(CloseModal);

			// _translator has to be assigned before PlaceLogic is built, because PlaceLogic
			// receives it in its constructor.
			_translator = translator;
            _placeLogic = new PlaceLogic(_translator, localDataContext, placeDataContext);
        }

        public override async Task OnAppearing()
        {
            IsBusy = true;
            _allPlaces = await _placeLogic.GetAllPlaces();
            PlaceNames = new ObservableRangeCollection<Place>(_allPlaces);

			// Any stored name is prefilled into the search box, but the translated
			// current-location label is not, because it names no stored place.
			if (CurrentPlace?.Name != _translator.Get("CurrentLocation"))
				PlaceSearchText = CurrentPlace?.Name;

			IsBusy = false;
            await base.OnAppearing();
        }

        private async Task TextChanged()
        {
            // The filter runs on a worker thread; bound properties are set on the main thread,
            // and only while the search text is still the one that was filtered.
            var searchText = PlaceSearchText;
            await Task.Run(() =>
            {
                var filteredPlaceList = new ObservableRangeCollection<Place>();

                if (string.IsNullOrEmpty(searchText))
                {
                    filteredPlaceList = new ObservableRangeCollection<Place>(_allPlaces);
                }
                else
                {
                    // Matching is case-insensitive, and results are ordered by where the text
                    // first appears, so earlier matches come first. For example, searching "ber"
                    // puts "Bern" (index 0) before "Oberhausen" (index 1). This relies on
                    // OnAppearing having filled _allPlaces.
                    filteredPlaceList.AddRange(_allPlaces.Where(p => p.Name.ToLower().Contains(searchText.ToLower()))
                        .OrderBy(p => p.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase)));
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (searchText != PlaceSearchText)
                        return;
                    // An empty search hides the list through opacity 0, while the list still holds
                    // every place.
                    CollectionViewOpacity = string.IsNullOrEmpty(searchText) ? 0 : 1;
                    PlaceNames = filteredPlaceList;
                });
            });
        }

        private void ClearText(Entry entry)
        {
            // Refocuses the entry so typing can resume at once.
            entry.Focus();
            PlaceSearchText = "";
        }

        private async Task CurrentGpsLocation()
        {
			IsBusy = true;

			try
			{
				// On success the synthetic place goes through SelectedItem, which raises
				// OnClosePlaceSelect and closes the page.
				var position = await _geolocationLogic.GetCurrentLocation();
				SelectedItem = new Place
				{
					Name = _translator.Get("CurrentLocation"),
					Latitude = position.Latitude,
					Longitude = position.Longitude,
				};
			}
			catch (LogicException ex)
			{
                var properties = new Dictionary<string, string> { { "Title", ex.Title }, { "Message", ex.Message } };
                Analytics.TrackEvent("GetLocationFailure", properties);
				// A permission denial is recognised by comparing the title with the translated
				// text. DisplayAlert returns true for the accept button ("Ok") and false for the
				// cancel button ("AllowLocation"), so settings open only when AllowLocation is
				// tapped.
				if (ex.Title == _translator.Get("LocationNotAllowed"))
				{
                    var result = await Application.Current.MainPage.DisplayAlert(ex.Title, ex.Message, _translator.Get("Ok"), _translator.Get("AllowLocation"));
					if (!result)
						TryOpenSettings();
				}
				else
                    await Application.Current.MainPage.DisplayAlert(ex.Title, ex.Message, _translator.Get("Ok"));
			}
			finally
            {
				// The busy flag is cleared on success, after a handled LogicException, and when
				// another exception escapes.
				IsBusy = false;
            }
		}

        /// <summary>
        /// Any exception while opening the platform settings is sent to crash tracking, so it does
        /// not reach the alert flow.
        /// </summary>
        private static void TryOpenSettings()
		{
            try
            {
                DependencyService.Get<IPlatformHelper>().OpenSettings();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
		}
	}
}
