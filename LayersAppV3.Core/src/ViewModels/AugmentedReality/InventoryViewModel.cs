/*
 * Backs the inventory page of a layer. When the page appears, it loads the layer's items, marks
 * new items, and refreshes the coin count. The coin request is started first and awaited last, so
 * both run concurrently. The scan command accepts only discount QR codes. For a discount code it
 * opens DiscountDetailViewModel modally inside its own NavigationPage, and that view model's
 * PopToRoot closes the modal. Layer must be set before the page appears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Utilities.Interfaces;
using LayersAppV3.Core.ViewModels.Templates;

using LayersDTO;

using Microsoft.AppCenter.Crashes;

using Unity;

using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    public class InventoryViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly IInventoryLogic _inventoryLogic;

        private readonly IDialogs _dialogs;

        private readonly ITranslator _translator;

        /// <summary>
        /// Created in the constructor through InitProperties, so ReplaceRange in OnAppearing never
        /// meets a null collection.
        /// </summary>
        private ObservableRangeCollection<InventoryItem> _inventoryItems;

        private readonly IQrService _qrService;

        private IDiscountLogic _discountLogic;

        private string _coinImageSource;

        private string _currentCoins;

        private Task _refreshCoinsTask;
        private ITransactionLogic _transactionLogic;

        #endregion

        #region Public Properties

        public ObservableRangeCollection<InventoryItem> InventoryItems
        {
            get => _inventoryItems;
            set => SetPropertyValue(ref _inventoryItems, value);
        }

        /// <summary>
        /// Each read creates a new command. Scanning runs through Task.Run, so off the thread that
        /// executes the command.
        /// </summary>
        public Command OpenQrScannerCommand => new Command(async () => await Task.Run(async () => await this.OpenQrScanner()));

        public string CoinImageSource
        {
            get => _coinImageSource;
            set => SetPropertyValue(ref _coinImageSource, value);
        }

        public string CurrentCoins
        {
            get => _currentCoins;
            set => SetPropertyValue(ref _currentCoins, value);
        }

        /// <summary>
        /// RefreshCoinsAsync casts this to GeneralRouteData to get its Id, so any other Layer type
        /// throws InvalidCastException there.
        /// </summary>
        public Layer Layer { get; set; }
        #endregion

        #region Constructor

        public InventoryViewModel(
            IInventoryLogic inventoryLogic,
            IDialogs dialogs,
            ITranslator translator,
            IQrService qrService,
            IDiscountLogic discountLogic,
            ITransactionLogic transactionLogic)
        {
            _inventoryLogic = inventoryLogic;
            _dialogs = dialogs;
            _translator = translator;
            _qrService = qrService;
            _discountLogic = discountLogic;
            _transactionLogic = transactionLogic;
            InitProperties();
            InitCommand();
        }

        /// <summary>
        /// Fetches the coin total for the layer, publishes it as a string, and then sets the coin
        /// icon.
        /// </summary>
        private async Task RefreshCoinsAsync()
        {
            int coins = await _transactionLogic.GetCoins(((GeneralRouteData)Layer).Id);
            CurrentCoins = coins.ToString();
            CoinImageSource = "coin";
        }

        #endregion

        #region Override Method

        public override async Task OnAppearing()
        {
            IsBusy = true;

            // Started before the inventory load so both requests overlap. It is awaited at the end
            // so its exceptions land in the same catch blocks.
            var _refreshCoinsTask = RefreshCoinsAsync();
            try
            {
                var items = await _inventoryLogic.GetInventory(Layer);
                // A null result leaves the current items unchanged.
                if (items != null)
                {
                    InventoryItems.ReplaceRange(items);
                }

                // Runs only after the inventory has been fetched and shown.
                await _inventoryLogic.UpdateNewItems(Layer);
               
                await _refreshCoinsTask;
            }
            catch (LogicException e)
            {
                await _dialogs.ShowDialog(e.Title, e.Message);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"));
            }

            // Both catch paths fall through to this line, so busy is cleared after either error
            // dialog.
            IsBusy = false;
        }

        #endregion

        #region Commands

        private void InitProperties()
        {
            InventoryItems = new ObservableRangeCollection<InventoryItem>();
        }

        private void InitCommand()
        {
        }

        /// <summary>
        /// Failures end quietly. A LogicException shows its dialog, and any other exception is only
        /// reported to App Center.
        /// </summary>
        private async Task OpenQrScanner()
        {
            IsBusy = true;
            var allowedQrTypes = new HashSet<QrType> { QrType.Discount, };
            QrResult result;

            try
            {
                result = await _qrService.ScanQr(Navigation, allowedQrTypes, _translator.Get("InfoTextDiscountScanner"));
            }
            catch (LogicException e)
            {
                await _dialogs.ShowDialog(e.Title, e.Message);
                this.IsBusy = false;
                return;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                this.IsBusy = false;
                return;
            }

            // Any result that is not a discount fails this pattern and ends the scan, and so does
            // a null result.
            if (result is not DiscountResult discount)
            {
                IsBusy = false;
                return;
            }

            await OpenDiscountPage(discount.Value);

            IsBusy = false;
        }

        /// <summary>
        /// Wrapping the page in a NavigationPage gives the detail page a stack of its own, onto
        /// which it pushes the voucher page. PopToRoot closes the whole modal at once.
        /// </summary>
        private async Task OpenDiscountPage(Guid discountId)
        {
            var vm = (DiscountDetailViewModel)CoreInit.Container.Resolve(typeof(DiscountDetailViewModel));
            vm.PopToRoot = async () => await this.Navigation.PopModalAsync();
            vm.DiscountId = discountId;
            var page = ViewFactory.Instance.CreatePage(vm);
            var navPage = new NavigationPage(page);
            await this.Navigation.PushModalAsync(navPage);
        }

        #endregion Commands
    }
}
