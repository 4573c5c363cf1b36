/*
 * Lets the user change their display name and profile picture, and saves both through the account
 * logic. Picking a photo asks by action sheet whether to take or choose one. It writes the stream
 * to a file whose name is kept in PhotoName and shows the same stream as ProfilePicture. Save
 * reads that file back as bytes and uploads it, then checks and sends the name, and closes the
 * modal page on success. Logic-layer errors are reported to Crashes and shown in a dialog, and
 * IsBusy frames each command.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class ChangeProfileViewModel : BaseViewModel
    {
        string name = null;
        ImageSource profilePicture;

        readonly IDialogs _dialogs;
        readonly IPermissions _permissions;
        readonly IAccountLogic _accountLogic;
        readonly ITranslator _translator;

        public IAsyncDelegateCommand ProfilePictureCommand { get; }
        public IAsyncDelegateCommand SaveCommand { get; set; }


        public ChangeProfileViewModel(ITranslator translator, IDialogs dialogs, IAccountLogic accountLogic, IPermissions permissions)
        {
            ProfilePictureCommand = new AsyncDelegateCommand(OnTakePhotoTapped);
            SaveCommand = new AsyncDelegateCommand(Save);

            _dialogs = dialogs;
            _permissions = permissions;
            _accountLogic = accountLogic;
            _translator = translator;
        }

        /// <summary>
        /// Gets or sets the profile picture.
        /// </summary>
        public ImageSource ProfilePicture
        {
            get => profilePicture;
            set => SetPropertyValue(ref profilePicture, value);
        }

        [Required(ErrorMessage = "RequiredField")]
        public string Name
        {
            get => name;
            set => SetPropertyValue(ref name, value);
        }

        /// <summary>
        /// Name of the file written by the last successful photo pick. It stays null until a photo
        /// is picked, and while it is null Save skips the upload.
        /// </summary>
        public string PhotoName { get; set; }

        /// <summary>
        /// The picture upload comes first, and if it fails it only shows a dialog, so the name is
        /// still checked and sent afterwards. The two name checks sit outside the try/finally, so
        /// each clears IsBusy itself before returning.
        /// </summary>
        async Task Save()
        {
            IsBusy = true;

            await SaveProfilePicture();

            if (string.IsNullOrWhiteSpace(Name))
            {
                await _dialogs.ShowDialog(_translator.Get("NameCantBeEmpty"), _translator.Get("EnterAName"), null,
                    "OK");
                IsBusy = false;
                return;
            }

            // Names longer than 100 characters are refused before any call is made; a name of
            // exactly 100 characters passes.
            if (Name.Length > 100)
            {
                await _dialogs.ShowDialog(_translator.Get("NameTooLong"), _translator.Get("NameShorter"), null, "OK");
                IsBusy = false;
                return;
                
            }



            try
            {
                await _accountLogic.UpdateUserName(Name);
                // The page closes only after the name update returns. A LogicException keeps the
                // page open and shows a dialog, and the finally clears IsBusy on both paths.
                await Navigation.PopModalAsync();
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null,
                    "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task OnTakePhotoTapped()
        {
            IsBusy = true;
            try
            {
                // Initialize runs before the action sheet so the media plugin is ready when
                // PhotoHelper uses it.
                await CrossMedia.Current.Initialize();

                string result = await _dialogs.ShowActionSheet(_translator.Get("Photo"), _translator.Get("Cancel"), null,
                    _translator.Get("TakePhoto"), _translator.Get("ChoosePhoto"));

                // Cancel, or dismissing the sheet, gives a result that matches neither option, so
                // the stream is null and nothing changes.
                var photoStream = await ObtainPhotoStream(result);
                if (photoStream != null)
                {
                    // The file name is built from the current tick count, so each pick gets a new
                    // name.
                    PhotoName = await FileHelper.SaveFile($"{DateTime.Now.Ticks}.png", photoStream);
                    // Rewinding to 0 lets the image source read the picture from the beginning
                    // after the save.
                    photoStream.Position = 0;
                    // The factory hands back this same stream instance each time it is called, so
                    // the stream has to stay usable while the picture is shown.
                    ProfilePicture = ImageSource.FromStream(() => photoStream);
                }
            }
            catch (MediaPermissionException)
            {
                await _dialogs.ShowDialog(_translator.Get("NoAccess"), _translator.Get("NoCameraAccess"), null, "OK");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("PhotoCouldNotBeTakenMessage"), null,
                    "OK");
            }

            IsBusy = false;
        }

        /// <summary>
        /// Maps the action-sheet answer back to an action by comparing it with the same translated
        /// labels the sheet showed. A LogicException from PhotoHelper is reported here and null is
        /// returned, so the caller does nothing.
        /// </summary>
        async Task<Stream> ObtainPhotoStream(string result)
        {
            Stream photoStream = null;
            try
            {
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

        /// <summary>
        /// Reads the saved file back through ImageConverter and uploads the bytes as the Picture
        /// template field. A null PhotoName or null bytes skips the upload without any message.
        /// </summary>
        async Task SaveProfilePicture()
        {
            if (PhotoName != null)
            {
                var photoStream = await ImageConverter.ImageSourceToByteArray(PhotoName);

                if (photoStream != null)
                {
                    var content = new PostedContent
                    {
                        Field = LayersDTO.Templating.TemplateField.Picture,
                        Content = photoStream
                    };

                    try
                    {
                        await _accountLogic.UploadProfilePicture(content);
                    }
                    catch (LogicException e)
                    {
                        Crashes.TrackError(e);
                        await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
                    }
                }
            }
        }
    }
}
