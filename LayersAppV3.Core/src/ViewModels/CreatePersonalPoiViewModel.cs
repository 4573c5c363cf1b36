/*
 * Collects a personal point of interest (title, description, message text, a map position with
 * radius, and photos) and submits it to the layer in LayerTo. The constructor builds the commands
 * before the photo list, because each PhotoBindable slot is created holding the take and delete
 * commands. Photo slots form a growing list: filling an empty slot through camera or gallery
 * appends another empty one, up to five slots. PickSpot hands the same PersonalPoiBindable
 * instance to the spot picker, so a position and radius chosen there are read here by Send. Send
 * checks the required fields, collects the filled slots, calls the personal POI logic and closes
 * the modal.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using Microsoft.AppCenter.Crashes;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LayersDTO;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Unity;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class CreatePersonalPoiViewModel : BaseViewModel
    {
        private readonly IDialogs _dialogs;
        private readonly IPersonalPoiLogic _personalPoiLogic;
        private readonly ITranslator _translator;
        private readonly IPermissions _permissions;

        #region Properties
        Layer _layerTo;
        /// <summary>
        /// Created up front, so PickSpot and Send have an object to work on before anything is
        /// assigned.
        /// </summary>
        PersonalPoiBindable _personalPoiBindable = new PersonalPoiBindable();
        int _selectedTab;
        ObservableRangeCollection<PhotoBindable> _photos;

        public Layer LayerTo
        {
            get => _layerTo;
            set => SetPropertyValue(ref _layerTo, value);
        }

        public int SelectedTab
        {
            get => _selectedTab;
            set => SetPropertyValue(ref _selectedTab, value);
        }

        public PersonalPoiBindable PersonalPoiBindable
        {
            get => _personalPoiBindable;
            set => SetPropertyValue(ref _personalPoiBindable, value);
        }
        #endregion

        #region Commands
        public Command<string> SelectTabCommand { get; set; }

        public IAsyncDelegateCommand PickSpotCommand { get; set; }

        public IAsyncDelegateCommand SendCommand { get; set; }

        public IAsyncDelegateCommand<PhotoBindable> TakePhotoCommand { get; set; }

        public IAsyncDelegateCommand<PhotoBindable> DeletePhotoCommand { get; set; }

        public IAsyncDelegateCommand CancelCommand { get; set; }

        public ObservableRangeCollection<PhotoBindable> Photos
        {
            get => _photos;
            set => SetPropertyValue(ref _photos, value);
        }

        #endregion

        #region Constructors

        public CreatePersonalPoiViewModel(IDialogs dialogs, IPersonalPoiLogic personalPoiLogic, ITranslator translator,
                                            IPermissions permissions)
        {
            _dialogs = dialogs;
            _personalPoiLogic = personalPoiLogic;
            _translator = translator;
            _permissions = permissions;
            // The order matters: InitProperties creates the first photo slot with TakePhotoCommand
            // and DeletePhotoCommand, and these are still null until InitCommand has run.
            InitCommand();
            InitProperties();
        }

        private void InitProperties()
        {
            Photos = new ObservableRangeCollection<PhotoBindable>
            {
                new PhotoBindable(TakePhotoCommand, DeletePhotoCommand)
            };
        }

        private void InitCommand()
        {
            SelectTabCommand = new Command<string>(SelectCurrentTab);
            PickSpotCommand = new AsyncDelegateCommand(PickSpot);
            SendCommand = new AsyncDelegateCommand(Send);
            TakePhotoCommand = new AsyncDelegateCommand<PhotoBindable>(OnTakePhotoTapped);
            DeletePhotoCommand = new AsyncDelegateCommand<PhotoBindable>(DeletePhotoTapped);
            CancelCommand = new AsyncDelegateCommand(Cancel);
        }
        #endregion

        #region Private Methods

        private async Task Cancel()
        {
            // The modal closes only when the dialog returns true; any other answer keeps the page
            // and its entered data.
            var result = await _dialogs.ShowDialog(_translator.Get("TheMessageWillBeDeleted"), _translator.Get("AreYouSure"), _translator.Get("Cancel"), "OK");
            if (result) await Navigation.PopModalAsync();
        }
        private async Task PickSpot()
        {
            // A new picker is resolved for each call and given this instance's PersonalPoiBindable
            // reference, so its edits show up here without copying back.
            var vm = CoreInit.Container.Resolve<PickSpotViewModel>();

            vm.PersonalPoiBindable = PersonalPoiBindable;
            if (PersonalPoiBindable.PositionSet)
            {
                // Restores the earlier radius by exact match on Meters; with range items of 100
                // and 200 and a radius of 150, FindIndex gives -1.
                vm.SelectedRangeIndex = vm.RangeItems.FindIndex(c => c.Meters == PersonalPoiBindable.Radius);
            }
            vm.Init();
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            await vm.MapZoomIn();
        }

        private void SelectCurrentTab(string arg)
        {
            // When parsing fails, result is left at 0, so a null or non-numeric argument selects
            // tab 0.
            int.TryParse(arg, out int result);
            SelectedTab = result;
        }

        private async Task Send()
        {
            if (PersonalPoiBindable == null)
                return;

            IsBusy = true;

            // Each failed check appends its translated message with no separator, so several
            // missing fields are shown together in one dialog.
            string error = "";
            if (String.IsNullOrEmpty(PersonalPoiBindable.Title))
                error += _translator.Get("TitleRequired");
            if (String.IsNullOrEmpty(PersonalPoiBindable.Description))
                error += _translator.Get("DescriptionRequired");
            if (String.IsNullOrEmpty(PersonalPoiBindable.Text))
                error += _translator.Get("TextMessageRequired");
            // A latitude within 0.00001 of zero counts as no position: 0.000005 fails and 0.00002
            // passes. Longitude is not checked.
            if (PersonalPoiBindable.Position.Latitude > -0.00001 && PersonalPoiBindable.Position.Latitude < 0.00001)
                error += _translator.Get("PositionRequired");

            if (!String.IsNullOrEmpty(error))
            {
                await _dialogs.ShowDialog(_translator.Get("RequiredFieldsAreMissing"), error, null, "OK");
                IsBusy = false;
                return;
            }

            // Without a target layer the method returns silently after clearing the busy flag; no
            // dialog is shown.
            if (LayerTo == null)
            {
                IsBusy = false;
                return;
            }

            // Id must be a string that the Guid constructor accepts. This conversion runs before
            // the try block.
            PersonalPoiBindable.LayerIdTo = new Guid(((GeneralRouteData)LayerTo)?.Id);

            try
            {
                // Only slots with ImageSet become Photo models, so the trailing empty slot is
                // never sent.
                var photos = new List<Models.Photo>();
                foreach (var photo in Photos)
                {
                    if (photo.ImageSet)
                    {
                        photos.Add(new Models.Photo()
                        {
                            ImageSource = photo.Image,
                            Name = photo.ImageName
                        });
                    }
                }

                Analytics.TrackEvent("Send personal poi", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "DeviceId", CoreInit.InstallId }
                });
                // On success the modal closes. A LogicException is tracked and its own title and
                // message are shown, and the page stays open for another attempt.
                await _personalPoiLogic.SendPersonalPoi(PersonalPoiBindable, photos);
                await Navigation.PopModalAsync();
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            // Reached after success or a caught LogicException. Any other exception leaves the
            // method before this line.
            IsBusy = false;
        }

        private async Task OnTakePhotoTapped(PhotoBindable photoBindable)
        {
            try
            {
                // The media plugin is initialized before the action sheet is shown, and IsBusy is
                // set only after the user has picked an option.
                await CrossMedia.Current.Initialize();
                var result = await _dialogs.ShowActionSheet(_translator.Get("Photo"), _translator.Get("Cancel"), null, _translator.Get("TakePhoto"), _translator.Get("ChoosePhoto"));
                IsBusy = true;
                // A null stream means the sheet was cancelled, the choice matched neither option,
                // or the helper raised a LogicException. In each case the slot is left unchanged.
                var photoStream = await ObtainPhotoStream(result);
                if (photoStream != null)
                {
                    // The file name is the current tick count plus ".png". The name returned by
                    // SaveFile is the one stored on the slot.
                    var photoName = await FileHelper.SaveFile(String.Format("{0}.png", DateTime.Now.Ticks), photoStream);
                    // The stream is rewound so that the ImageSource lambda reads from the start.
                    // The lambda returns this same stream object each time it is called.
                    photoStream.Position = 0;
                    var picture = ImageSource.FromStream(() => photoStream);
                    photoBindable.ImageName = photoName;
                    photoBindable.Image = picture;
                    photoBindable.ImageSet = true;
                    // This caps the list at five slots. Filling a slot when the count is 4 adds
                    // the fifth; filling one when the count is 5 adds nothing.
                    if (Photos.Count <= 4)
                        Photos.Add(new PhotoBindable(TakePhotoCommand, DeletePhotoCommand));
                }
            }
            catch (MediaPermissionException)
            {
                // A missing media permission gets its own dialog. Any other exception is sent to
                // Crashes and a generic photo-failure dialog is shown.
                await _dialogs.ShowDialog(_translator.Get("NoAccess"), _translator.Get("NoCameraAccess"), null, "OK");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("PhotoCouldNotBeTakenMessage"), null, "OK");
            }
            IsBusy = false;
        }

        private async Task DeletePhotoTapped(PhotoBindable photoBindable)
        {
            // After a removal an empty slot is added back if the list is now empty or every
            // remaining slot holds an image. For example, deleting one of five filled slots leaves
            // four filled slots and appends an empty one.
            Photos.Remove(photoBindable);
            if (Photos.Count == 0 || Photos.All(c => c.ImageSet == true))
                Photos.Add(new PhotoBindable(TakePhotoCommand, DeletePhotoCommand));
        }

        private async Task<System.IO.Stream> ObtainPhotoStream(string result)
        {
            System.IO.Stream photoStream = null;
            try
            {
                // The choice is matched by comparing strings with the translated labels, so these
                // keys must match the ones passed to ShowActionSheet.
                if (result == _translator.Get("TakePhoto"))
                {
                    photoStream = await PhotoHelper.TakePhoto(_dialogs, _translator);
                }
                else if (result == _translator.Get("ChoosePhoto"))
                {
                    photoStream = await PhotoHelper.ChoosePhoto(_dialogs, _translator);
                }
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            return photoStream;
        }
        #endregion
    }
}
