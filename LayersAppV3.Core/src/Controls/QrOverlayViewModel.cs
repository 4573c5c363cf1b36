/*
 * Drives the QR scanner overlay and reports one outcome through CompletionSource: a ZXing scan
 * result, a Layer chosen on a manual input page, or null when the overlay is closed. The owner
 * sets ScannerPage and CompletionSource and then calls Init, which ties scan handling to the
 * page's visibility.
 */
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.ViewModels;
using LayersDTO;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace LayersAppV3.Core.Controls
{
    public class QrOverlayViewModel : BaseViewModel
    {
        private bool _isOpenPageActive;
        private bool _enableManualInput;
        private string _infoText;
        private readonly IViewModelNavigation _rootNavigation;

        public Command OpenManualInputPageCommand { get; set; }
        public Command ModalPopCommand { get; set; }

        public bool EnableManualInput { get => _enableManualInput; set => SetPropertyValue(ref _enableManualInput, value); }
        public string InfoText { get => _infoText; set => SetPropertyValue(ref _infoText, value); }
        public object Layer { get; private set; }
        public TaskCompletionSource<object> CompletionSource { get; set; }
        public ZXingScannerPage ScannerPage { get; internal set; }

        public QrOverlayViewModel(IViewModelNavigation rootNavigation, ITranslator translator)
        {
            _rootNavigation = rootNavigation;
            EnableManualInput = true;
            InfoText = translator.Get("QrCodeScannerInfo");
            ModalPopCommand = new Command(CloseOverlay);
            OpenManualInputPageCommand = new Command(async () => await Task.Run(OpenManualInputPage));
        }

        public void Init()
        {
            // Scan results are subscribed only while the scanner page is visible and unsubscribed
            // when it disappears, so a hidden page delivers none.
            ScannerPage.Appearing += OnAppearing;
            ScannerPage.Disappearing += OnDisappearing;
        }

        private void OnAppearing(object sender, EventArgs e) => ScannerPage.OnScanResult += OnScanResult;
        private void OnDisappearing(object sender, EventArgs e) => ScannerPage.OnScanResult -= OnScanResult;

        private void OnScanResult(Result result)
        {
            // Scanning stops at the first result, and TrySetResult ignores any later completion,
            // so a scan that arrives after a close or a manual pick is dropped.
            ScannerPage.IsScanning = false;
            CompletionSource.TrySetResult(result);
        }
        /// <summary>
        /// Closing completes the source with null, which is the outcome a caller sees when nothing
        /// was scanned or chosen.
        /// </summary>
        private void CloseOverlay() => CompletionSource.TrySetResult(null);
        private async Task OpenManualInputPage()
        {
            // The flag keeps repeated taps from stacking manual pages; it is cleared only after
            // the manual page's own source completes.
            if (_isOpenPageActive) return;
            _isOpenPageActive = true;

            // The manual page gets its own TaskCompletionSource<Layer>; its result is kept in
            // Layer and forwarded as this overlay's outcome, null included.
            var vm = await CoreInit.Container.ResolveAsync<QrManualInputViewModel>();
            vm.CompletionSource = new TaskCompletionSource<Layer>();
            var page = await ViewFactory.Instance.CreatePageAsync(vm);
            await _rootNavigation.PushModalAsync(page);
            Layer = await vm.CompletionSource.Task;
            CompletionSource.TrySetResult(Layer);
            _isOpenPageActive = false;
        }
    }
}
