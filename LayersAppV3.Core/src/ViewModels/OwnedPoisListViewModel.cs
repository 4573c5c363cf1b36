/*
 * Lists the user's owned POIs. ViewPoiCommand opens an availability page for the chosen entry as a
 * modal, and CancelCommand pops this page off the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Analytics;

namespace LayersAppV3.Core.ViewModels
{
    public class OwnedPoisListViewModel : BaseViewModel
    {
        private ObservableRangeCollection<OwnedPoiBindable> ownedPoiList;
        public ObservableRangeCollection<OwnedPoiBindable> OwnedPoiList
        {
            get => ownedPoiList;
            set => SetPropertyValue(ref ownedPoiList, value);
        }

        #region Commands

        public IAsyncDelegateCommand ViewPoiCommand { get; set; }

        public IAsyncDelegateCommand CancelCommand { get; set; }

        #endregion

        public OwnedPoisListViewModel()
        {
            CancelCommand = new AsyncDelegateCommand(Cancel);
            ViewPoiCommand = new AsyncDelegateCommand<OwnedPoiBindable>(ViewPoi);
        }

        private async Task Cancel()
        {
            await Navigation.PopAsync();
        }

        private async Task ViewPoi(OwnedPoiBindable poi)
        {
            // While an open is in progress, further taps are ignored. IsBusy is cleared only after
            // the modal push completes.
            if (IsBusy) return;

            IsBusy = true;

            // The event records the POI id together with the install id.
            Analytics.TrackEvent("Open my location (restaurant)", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "id", poi.PoiId },
                    { "DeviceId", CoreInit.InstallId }
                });
            // The view model is resolved asynchronously and gets the tapped POI before Init is
            // called. Its page is then created asynchronously and pushed modally.
            var vm = await CoreInit.Container.ResolveAsync<PoiAvailabilityViewModel>();
            vm.PoiData = poi;
            vm.Init();
            var page = await ViewFactory.Instance.CreatePageAsync(vm);
            await Navigation.PushModalAsync(page);

            IsBusy = false;
        }
    }
}
