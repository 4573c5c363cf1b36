/*
 * Exchanges one discount, identified by DiscountId, the first time its page appears. Any error is
 * shown as a dialog, with unexpected errors also reported to App Center. In every case the view
 * model ends by calling PopToRoot to leave the flow. IsBusy is true from construction until the
 * attempt finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;

using LayersDTO;

using Microsoft.AppCenter.Crashes;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    public class DiscountExchangedViewModel : BaseViewModel
    {
        private readonly IDiscountLogic _discountLogic;

        private readonly IDialogs _dialogs;

        private readonly ITranslator _translator;
        /// <summary>
        /// Set before the exchange call, so later appearances of the same page never exchange
        /// again, even when the first attempt failed.
        /// </summary>
        private bool _didExchange;
        private DiscountDto? _discount;

        public Guid DiscountId { get; set; }

        public DiscountDto? Discount
        {
            get => _discount;
            set => SetPropertyValue(ref _discount, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="Func{TResult}">Function</see> to pop the caller to root.
        /// Has to be called after the discount code was scanned.
        /// </summary>
        public Func<Task> PopToRoot { get; internal set; }

        private Task<DiscountDto?> _exchangeTask = Task.FromResult((DiscountDto?)null);

        public DiscountExchangedViewModel(IDiscountLogic discountLogic, IDialogs dialogs, ITranslator translator)
        {
            this._discountLogic = discountLogic;
            this._dialogs = dialogs;
            this._translator = translator;
            // The page shows as busy from the start, before OnAppearing has run.
            IsBusy = true;
        }

        public override async Task OnAppearing()
        {
            // The exchange runs on the thread pool rather than on the calling thread.
            await Task.Run(async () => await this.OnAppearingAsync());
        }

        private async Task OnAppearingAsync()
        {
            if (_didExchange)
                return;
            _didExchange = true;
            try
            {
                // The call runs at most once per view model instance, because of the _didExchange
                // guard above.
                Discount = await _discountLogic.ExchangeAsync(DiscountId);
            }
            catch (LogicException e)
            {
                await _dialogs.ShowDialog(e.Title, e.Message);
            }
            catch (Exception ex)
            {
                var additionalProperties = new Dictionary<string, string>
                {
                    { "DiscountId", this.DiscountId.ToString() },
                };
                Crashes.TrackError(ex, additionalProperties);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"));
            }
            finally
            {
                IsBusy = false;
                // Invoked unconditionally after success or failure. PopToRoot must therefore be
                // assigned before the page appears.
                await this.PopToRoot();
            }
        }
    }
}
