/*
 * Defines the view model of a discount detail page, plus a small row type for what the discount
 * requires. When the page appears, the discount named by DiscountId is loaded off the calling
 * thread. Afterwards the requirement rows are rebuilt on the main thread from whatever Discount
 * then holds. The exchange command resolves a DiscountVoucherViewModel, hands it this page's
 * PopToRoot and the loaded discount's id, and pushes its page. The caller must set DiscountId and
 * PopToRoot before the page appears.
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
using LayersAppV3.Core.Mvvm;

using LayersDTO;

using Microsoft.AppCenter.Crashes;

using Unity;

using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    /// <summary>
    /// A single requirement row. Its two properties are plain auto-properties that do not go
    /// through SetPropertyValue, so changes after creation raise no notification.
    /// </summary>
    public class RequirementBindable : BindableBase
    {
        public string ImageSource { get; set; }
        public int Quantity { get; set; }
    }

    public class DiscountDetailViewModel : BaseViewModel
    {
        private readonly IDiscountLogic _discountLogic;

        private readonly IDialogs _dialogs;

        private readonly ITranslator _translator;

        /// <summary>
        /// Stays null until OnAppearingAsync loads a discount, and keeps its previous value if
        /// loading throws.
        /// </summary>
        private DiscountDto? _discount;
        public DiscountDto? Discount
        {
            get => _discount;
            set => SetPropertyValue(ref _discount, value);
        }

        /// <summary>
        /// Key passed to GetEligibleDiscountAsync; it must be assigned before the page appears.
        /// </summary>
        public Guid DiscountId { get; set; }

        private ObservableRangeCollection<RequirementBindable> _requirementBindables = new ObservableRangeCollection<RequirementBindable>();

        public DiscountDetailViewModel(IDiscountLogic discountLogic, IDialogs dialogs, ITranslator translator)
        {
            this._discountLogic = discountLogic;
            this._dialogs = dialogs;
            this._translator = translator;
        }

        public ObservableRangeCollection<RequirementBindable> RequirementBindables
        {
            get => this._requirementBindables;
            set => this.SetPropertyValue(ref this._requirementBindables, value);
        }

        /// <summary>
        /// Lazily yields at most two rows, in this order: coins, then the AR object. Example: with
        /// Coins = 50 and an ArObjectNeeded whose quantity is 2, it yields ("coin", 50) and then
        /// (object image url, 2). With Coins = 0 and no object it yields nothing, so ReplaceRange
        /// empties the list.
        /// </summary>
        private IEnumerable<RequirementBindable> MakeRequirements()
        {
            // No discount loaded (it could not be used): no rows.
            if (this.Discount == null)
                yield break;
            if (this.Discount.Coins > 0)
            {
                yield return new RequirementBindable
                {
                    ImageSource = "coin",
                    Quantity = this.Discount.Coins,
                };
            }

            if (this.Discount.ArObjectNeeded != null)
            {
                yield return new RequirementBindable
                {
                    ImageSource = this.Discount.ArObjectNeeded.ImageUrl,
                    Quantity = this.Discount.ArObjectQuantity,
                };
            }
        }

        /// <summary>
        /// Runs the navigation on the calling UI thread; a new Command is
        /// created on each property read.
        /// </summary>
        public Command ExchangeCommand => new Command(async () => await this.OpenExchangePage());
        /// <summary>
        /// Forwarded unchanged to the voucher view model, so the final step of the exchange flow
        /// can unwind to whatever the caller defined as root.
        /// </summary>
        public Func<Task> PopToRoot { get; set; }

        /// <summary>
        /// The voucher view model is configured before its page is created. It takes its id from
        /// the loaded Discount rather than from DiscountId. IsBusy is cleared in finally even if
        /// resolving or pushing throws.
        /// </summary>
        private async Task OpenExchangePage()
        {
            this.IsBusy = true;
            try
            {
                var vm = (DiscountVoucherViewModel)CoreInit.Container.Resolve(typeof(DiscountVoucherViewModel));
                vm.PopToRoot = this.PopToRoot;
                vm.DiscountId = this.Discount.Id;
                var exchangePage = ViewFactory.Instance.CreatePage(vm);
                await this.Navigation.PushAsync(exchangePage);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // The load runs on the thread pool. This is why the collection update in
            // OnAppearingAsync is marshalled back to the main thread.
            await Task.Run(async () => await this.OnAppearingAsync());
        }

        public async Task OnAppearingAsync()
        {
            IsBusy = true;

            try
            {
                Discount = await _discountLogic.GetEligibleDiscountAsync(DiscountId);
            }
            catch (LogicException e)
            {
                await _dialogs.ShowDialog(e.Title, e.Message);
            }
            catch (Exception ex)
            {
                // Attaches the discount id to the crash report, falling back to "Empty" when no
                // discount is loaded.
                var additionalProperties = new Dictionary<string, string>
                {
                    { "DiscountId", this.Discount?.Id.ToString() ?? "Empty" },
                };
                Crashes.TrackError(ex, additionalProperties);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"));
            }
            finally
            {
                // The rows are rebuilt on success and on failure alike. The replacement is done on
                // the main thread because the collection's change notifications drive bound UI.
                await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => this.RequirementBindables.ReplaceRange(this.MakeRequirements()));
                IsBusy = false;
            }
        }
    }
}
