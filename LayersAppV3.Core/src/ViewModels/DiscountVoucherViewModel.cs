/*
 * Exchanges one discount, identified by DiscountId, the first time its page appears, and exposes
 * the resulting DiscountDto. The caller sets DiscountId and the PopToRoot callback before the page
 * shows. PopToRoot is awaited when the exchange fails and when the user confirms leaving. IsBusy
 * is set in the constructor and cleared only after a successful exchange.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class DiscountVoucherViewModel : BaseViewModel
    {
        /// <summary>
        /// Captured once when the view model is built and not refreshed on later appearances.
        /// </summary>
        DateTime _dateTimeToday = DateTime.Now;
        string _qrCode;

        readonly IDiscountLogic _discountLogic;
        bool _didExchange;
        readonly IDialogs _dialogs;
        DiscountDto _discountDto;
        readonly ITranslator _translator;
        bool _exchangeSuccessful;


        public DiscountDto DiscountDto
        {
            get => _discountDto;
            private set => SetPropertyValue(ref _discountDto, value);
        }

        public bool ExchangeSuccessful
        {
            get => _exchangeSuccessful;
            private set => SetPropertyValue(ref _exchangeSuccessful, value);
        }

        [Required(ErrorMessage = "RequiredField")]
        public string QrCode
        {
            get => _qrCode;
            // The code is stored upper-cased; for example, "ab12" is kept as "AB12".
            set => SetPropertyValue(ref _qrCode, value.ToUpper());
        }

        /// <summary>
        /// A new Command is created on each read of this property.
        /// </summary>
        public Command PopToRootCommand
            => new Command(async () => await RequestPopToRoot());

        public DateTime DateTimeToday
        {
            get => _dateTimeToday;
            set => SetPropertyValue(ref _dateTimeToday, value);
        }

        public Guid DiscountId { get; set; }

        public Func<Task> PopToRoot { get; set; }

        public DiscountVoucherViewModel(IDiscountLogic discountLogic, IDialogs dialogs, ITranslator translator)
        {
            _discountLogic = discountLogic;
            _dialogs = dialogs;
            _translator = translator;
            IsBusy = true;
        }

       

        public override async Task OnAppearing()
        {
            // The exchange is started through Task.Run, so it runs on a thread-pool thread rather
            // than the caller's.
            await Task.Run(RunOnAppearing);
        }

        async Task OnAppearingAsync()
        {
            if (_didExchange) return;

            // The flag is set before the first await, so a second appearance does not exchange
            // again, even while the first exchange is still running.
            _didExchange = true;
            try
            {
                DiscountDto = await _discountLogic.ExchangeAsync(DiscountId);
                ExchangeSuccessful = true;
                IsBusy = false;
            }
            catch (LogicException e)
            {
                // A LogicException shows its own title and message. Any other exception is tracked
                // with the DiscountId attached and shown as a generic failure.
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
               
                await PopToRoot();
            }
            catch (Exception e)
            {
                var additionalProperties = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "DiscountId", DiscountId.ToString() }
                };
                Crashes.TrackError(e, additionalProperties);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
                await PopToRoot();
            }
        }

        async Task RequestPopToRoot()
        {
            var response = await _dialogs.ShowDialog(null, _translator.Get("GoBackConfirmation"),
                _translator.Get("Cancel"), "OK");
            

            // The page is left only when the user answers OK; Cancel gives false and the page
            // stays.
            if (response)
                await PopToRoot();
        }

        private async Task RunOnAppearing()
        {
            await OnAppearingAsync();
        }
    }
}
