/*
 * Looks up a layer from a code the user types in by hand. SearchCode runs on a background task,
 * downloads the layer and, if it is a game, stores the code as the game code. It then closes the
 * modal on the main thread. When the page disappears, the found layer, or null, is handed to
 * whoever awaits CompletionSource, so the caller must set CompletionSource before showing the
 * page.
 */
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Settings;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class QrManualInputViewModel : BaseViewModel
    {
        private readonly ILayersLogic _layersLogic;
        private readonly IDialogs _dialogs;
        private readonly ITranslator _translator;
        private readonly IAppSettings _settings;

        [Required(ErrorMessage = "RequiredField")]
        public string QrCode
        {
            get => qrCode;
            // Codes are stored upper-cased, so "ab12" becomes "AB12". Assigning null throws
            // because ToUpper is called on the value.
            set => SetPropertyValue(ref qrCode, value.ToUpper(), nameof(QrCode));
        }

        public Command SearchCodeCommand { get; set; }

        public TaskCompletionSource<Layer> CompletionSource { get; set; }

        public Layer Layer { get; private set; }

        private string qrCode = "";

        public QrManualInputViewModel(ILayersLogic layersLogic, IDialogs dialogs, ITranslator translator, IAppSettings settings)
        {
            _layersLogic = layersLogic;
            _dialogs = dialogs;
            _translator = translator;
            _settings = settings;
            // Task.Run moves the search off the UI thread, which is why the dialog and navigation
            // calls below are sent back through MainThread.
            SearchCodeCommand = new Command(async () => await Task.Run(SearchCode));
        }

        private async Task SearchCode()
        {
            // An empty code returns before IsBusy is set, so no request is made.
            if (string.IsNullOrEmpty(QrCode))
                return;
            IsBusy = true;
            try
            {
                Layer = await _layersLogic.DownloadLayerByCode(QrCode);
                if (Layer.IsGame)
                    _settings.GameCode = QrCode;
            }
            catch (LogicException exception)
            {
                Crashes.TrackError(exception);
                // After a failed lookup the page stays open for another try. Layer keeps whatever
                // value it had before, because the assignment never happened.
                await MainThread.InvokeOnMainThreadAsync(async () => await _dialogs.ShowDialog(null, _translator.Get("LayerNotFound"), null, "OK"));
                IsBusy = false;
                return;
            }
            await MainThread.InvokeOnMainThreadAsync(async () => await Navigation.PopModalAsync());
            IsBusy = false;
        }

        /// <summary>
        /// TrySetResult does not throw if the page disappears more than once. The result is null if
        /// no layer was ever downloaded.
        /// </summary>
        public override void OnDisappearing() => CompletionSource.TrySetResult(Layer);
    }
}
