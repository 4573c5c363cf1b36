/*
 * Lets the owner of a POI edit its capacity, available seats and traffic status, then save them.
 * Init copies PoiData into a working copy, NewPoiState, and builds the three traffic options. The
 * commands change only that copy until Save sends the old and new state to the account logic. The
 * server's returned values are then written into both objects. A Conflict response loads the
 * server's current version instead and warns the user, and each save attempt ends with an
 * analytics event. PoiData must be set before Init, and Init must run before any command uses
 * NewPoiState or TrafficBindables.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using SelneNor.Core.Auth;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Unity;

namespace LayersAppV3.Core.ViewModels
{
    public class PoiAvailabilityViewModel : BaseViewModel
    {
        #region Private Fields
        private readonly AccountLogic _accountLogic;
        private readonly IDialogs _dialogs;
        private readonly ITranslator _translator;
        private OwnedPoiBindable _poiData;
        private List<TrafficBindable> _trafficBindables;
        private IAuthManager _authManager; 
        #endregion

        #region Constructor
        public PoiAvailabilityViewModel(IAuthManager authManager, ITranslator translator, IDialogs dialogs)
        {
            _authManager = authManager;
            // The account logic comes from the static container instead of the constructor, and
            // the explicit cast throws if the registered IAccountLogic is not an AccountLogic.
            _accountLogic = (AccountLogic)Core.Init.CoreInit.Container.Resolve(typeof(IAccountLogic));
            _dialogs = dialogs;
            _translator = translator;
            SaveCommand = new AsyncDelegateCommand(Save);
            ChangeVisitorCountCommand = new DelegateCommand<int>(ChangeVisitorCount);
            CapacityKeyboardEditCommand = new AsyncDelegateCommand(CapacityKeyboardEdit);
            OpenQrCommand = new AsyncDelegateCommand(OpenQr);
        }
        #endregion

        #region Public Properties
        public OwnedPoiBindable PoiData
        {
            get => _poiData;
            set => SetPropertyValue(ref _poiData, value);
        }
        public IAsyncDelegateCommand SaveCommand { get; set; }
        public IDelegateCommand ChangeVisitorCountCommand { get; set; }
        public IAsyncDelegateCommand CapacityKeyboardEditCommand { get; set; }
        public IAsyncDelegateCommand OpenQrCommand { get; set; }

        public List<TrafficBindable> TrafficBindables
        {
            get => _trafficBindables;
            set => SetPropertyValue(ref _trafficBindables, value);
        }
        public OwnedPoiBindable NewPoiState { get; private set; }
        #endregion

        #region Public Methods
        public void Init()
        {
            // This is a separate object, so stepper and prompt edits leave PoiData unchanged until
            // a save. Init reads PoiData directly, so it must not be null here.
            NewPoiState = new OwnedPoiBindable()
            {
                Capacity = PoiData.Capacity,
                Traffic = PoiData.Traffic,
                AvailableSeats = PoiData.AvailableSeats,
                Name = PoiData.Name,
                PoiId = PoiData.PoiId
            };
            TrafficBindables = GetTrafficBindables();
            UpdateSelectedTrafficStatus();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// There is one option per status, and every option's command routes to
        /// SelectTrafficStatus, which receives the tapped option.
        /// </summary>
        private List<TrafficBindable> GetTrafficBindables()
        {
            return new List<TrafficBindable>()
            {
                new TrafficBindable()
                {
                    Status = TrafficStatus.Available,
                    Text = _translator.Get("Available"),
                    Color = Color.FromHex("#07d931"),
                    SelectedCommand = new DelegateCommand<TrafficBindable>(SelectTrafficStatus)
                },
                new TrafficBindable()
                {
                    Status = TrafficStatus.Busy,
                    Text = _translator.Get("Busy"),
                    Color = Color.FromHex("#f4b200"),
                    SelectedCommand = new DelegateCommand<TrafficBindable>(SelectTrafficStatus)
                },
                new TrafficBindable()
                {
                    Status = TrafficStatus.Full,
                    Text = _translator.Get("Full"),
                    Color = Color.FromHex("#ff5c5c"),
                    SelectedCommand = new DelegateCommand<TrafficBindable>(SelectTrafficStatus)
                }
            };
        }

        private void SelectTrafficStatus(TrafficBindable traffic)
        {
            // Only the working copy changes; PoiData keeps its traffic until a save.
            NewPoiState.Traffic = traffic.Status;
            UpdateSelectedTrafficStatus();
        }

        private void UpdateSelectedTrafficStatus()
        {
            // Exactly one option is marked when NewPoiState.Traffic is Available, Busy or Full,
            // and none is marked for any other status.
            TrafficBindables.ForEach(tb => tb.Selected = tb.Status == NewPoiState.Traffic);
        }

        private void ChangeVisitorCount(int difference)
        {
            // The vibration fires on every tap, even when the change below is rejected.
            DependencyService.Get<Helpers.IHapticFeedBack>().VibrateLight();
            // Seats must stay within 0 to Capacity. With 3 seats and capacity 10, a difference of
            // -5 gives -2 and is ignored, while +4 gives 7 and is applied.
            if (
                    NewPoiState.AvailableSeats + difference >= 0
                    &&
                    NewPoiState.AvailableSeats + difference <= NewPoiState.Capacity
                )
                NewPoiState.AvailableSeats += difference;
        }
        private async Task ChangeAvailability()
        {
            var changedPoi = await _accountLogic.ChangePoiAvailability(PoiData, NewPoiState);
            // A null result copies nothing back, but Save still goes on to replace PoiData and
            // close the page.
            if (changedPoi == null)
                return;
            UpdatePoiData(changedPoi);
            UpdateSelectedTrafficStatus();
        }

        /// <summary>
        /// Both objects are updated field by field so views bound to either one show the server's
        /// values. PoiId is left as it was.
        /// </summary>
        private void UpdatePoiData(Poi changedPoi)
        {
            NewPoiState.AvailableSeats = changedPoi.PoiAvailability.AvailableSeats;
            NewPoiState.Traffic = changedPoi.PoiAvailability.Traffic;
            NewPoiState.Capacity = changedPoi.PoiAvailability.Capacity;
            NewPoiState.Name = changedPoi.Name;

            PoiData.AvailableSeats = changedPoi.PoiAvailability.AvailableSeats;
            PoiData.Traffic = changedPoi.PoiAvailability.Traffic;
            PoiData.Capacity = changedPoi.PoiAvailability.Capacity;
            PoiData.Name = changedPoi.Name;
        }

        private async Task Save()
        {
            // This guard stops a second tap from starting an overlapping save while one is still
            // running.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                await ChangeAvailability();
                // After this assignment PoiData and NewPoiState are the same object, so later
                // edits to one show in the other.
                PoiData = NewPoiState;
                await Navigation.PopModalAsync();
            }
            catch (Exception exception)
            {
                // Only an ApiException wrapped as the inner exception is inspected. An
                // ApiException thrown directly takes the generic branch below.
                if (exception.InnerException is ApiException apiException)
                {
                    if (apiException.StatusCode == HttpStatusCode.Conflict)
                    {
                        // On 409 the response body is read as a Poi result and applied to both
                        // states. The modal stays open on this path, so the user sees the newer
                        // values before trying again.
                        var response = JsonConvert.DeserializeObject<ResponseMessage<Poi>>(apiException.Content);
                        var poi = response.GetResult();
                        UpdatePoiData(poi);
                        UpdateSelectedTrafficStatus();
                        await _dialogs.ShowDialog(_translator.Get("NetworkConnectivityError"), _translator.Get("PoiUpdatedElsewhere"), null, "OK");
                    }
                    else
                    {
                        Crashes.TrackError(exception);
                        await _dialogs.ShowDialog(_translator.Get("NetworkConnectivityError"), null, null, "OK");
                    }
                }
                else
                {
                    Crashes.TrackError(exception);
                    await _dialogs.ShowDialog(_translator.Get("NetworkConnectivityError"), null, null, "OK");
                }
            }
            finally
            {
                // This runs after success and after every handled failure, so analytics is logged
                // for each attempt that passed the busy check.
                IsBusy = false;
                await TryLogSave();
            }
        }

        private async Task TryLogSave()
        {
            await _authManager.GetUserIdAsync();
            try
            {
                // The values are read from PoiData after the save attempt, so a successful save
                // logs the new state. The null-conditional operators give null entries if PoiData
                // is null.
                var properties = new Dictionary<string, string>
                {
                    { "DeviceId", Core.Init.CoreInit.InstallId },
                    { "PoiId", PoiData?.PoiId },
                    { "PoiName", PoiData?.Name },
                    { "Capacity", PoiData?.Capacity.ToString() },
                    { "Traffic", PoiData?.Traffic.ToString() },
                    { "AvailableSeats", PoiData?.AvailableSeats.ToString() }
                };
                Analytics.TrackEvent("Availability Change", properties);
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }

        }


        private async Task OpenQr()
        {
            // The QR view model is resolved from the container, given this POI's id, and pushed as
            // its own modal page.
            var vm = (GenerateQRViewModel)Core.Init.CoreInit.Container.Resolve(typeof(GenerateQRViewModel));
            Analytics.TrackEvent("Generate Qr for availability", new Dictionary<string, string>()
            { { "PoiId", PoiData?.PoiId },
              { "PoiName", PoiData?.Name },
              { "DeviceId", Core.Init.CoreInit.InstallId}
            });
            vm.PoiId = PoiData?.PoiId;
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
        }

        private async Task CapacityKeyboardEdit()
        {
            var result = await _dialogs.ShowPrompt(
                    _translator.Get("MaxCapacity"),
                    _translator.Get("InputMaxCapacity"),
                    _translator.Get("Ok"),
                    _translator.Get("Cancel"),
                    keyboard: Keyboard.Numeric);
            // A cancelled prompt or non-numeric text fails TryParse and changes nothing.
            if (int.TryParse(result, out var number))
            {
                if (number < 0)
                    return;
                // Lowering capacity below the seat count also lowers the seats. With 8 seats,
                // entering 5 sets both to 5, while entering 12 sets capacity to 12 and leaves 8
                // seats.
                if (number < NewPoiState.AvailableSeats)
                    NewPoiState.AvailableSeats = number;
                NewPoiState.Capacity = number;
            }

        }
        #endregion
    }
}
