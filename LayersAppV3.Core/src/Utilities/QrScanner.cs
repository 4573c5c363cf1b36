/*
 * Scans a QR code by modally pushing a ZXing scanner page whose custom overlay is bound to a
 * QrOverlayViewModel, then waiting for that view model to complete a TaskCompletionSource.
 * Whatever object it completes with is returned after the page is popped.
 */
using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm.Interfaces;
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Utilities.Interfaces;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace LayersAppV3.Core.Utilities
{
    public class QrScanner : IQrScanner
    {
        private readonly MobileBarcodeScanningOptions _options;
        private readonly ITranslator _translator;

        public QrScanner(ITranslator translator)
        {
            _translator = translator;
            // Rear camera only, QR codes only, no auto-rotation; TryHarder spends more time per
            // frame on codes that are hard to read.
            _options = new MobileBarcodeScanningOptions
            {
                AutoRotate = false,
                UseFrontCameraIfAvailable = false,
                TryHarder = true,
                PossibleFormats = { ZXing.BarcodeFormat.QR_CODE },

            };
        }

        public async Task<object> AwaitQrResultAsync(IViewModelNavigation navigation, bool enableManualInput, string infoText = null)
        {
            var vm = new QrOverlayViewModel(navigation, _translator) { EnableManualInput = enableManualInput };
            if (!string.IsNullOrEmpty(infoText))
                vm.InfoText = infoText;
            var customOverlay = ViewFactory.Instance.CreateView(vm);
            var qrScanner = new ZXingScannerPage(_options, customOverlay);
            qrScanner.SetDynamicResource(VisualElement.BackgroundColorProperty, "Background");

            vm.ScannerPage = qrScanner;

            vm.Init();

            var scanResultTask = new TaskCompletionSource<object>();
            // The completion source is attached before the page is pushed, so it is already set
            // when the overlay can first act.
            vm.CompletionSource = scanResultTask;

            await navigation.PushModalAsync(qrScanner);

            // Waits until the view model sets a result; if it never does, the page stays up and
            // this call never returns.
            var result = await scanResultTask.Task;
            await navigation.PopModalAsync();
            return result;

        }

    }
}
