/*
 * Sends a password reset request for the entered email and shows the answer the account logic
 * returns. On success, the returned title and message are shown and the modal page closes. A
 * LogicException is tracked and shown, and the page stays open.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO;
using Microsoft.AppCenter.Crashes;

namespace LayersAppV3.Core.ViewModels
{
    public class ForgotPasswordViewModel: BaseViewModel
    {
        string email = null;
        private readonly IAccountLogic _accountLogic;
        private readonly IDialogs _dialogs;

        public string Email
        {
            get => email;
            set => SetPropertyValue(ref email, value);
        }

        

        public IAsyncDelegateCommand ResetPasswordCommand { get; set; }

        public ForgotPasswordViewModel(IAccountLogic accountLogic, IDialogs dialogs)
        {
            _accountLogic = accountLogic;
            ResetPasswordCommand = new AsyncDelegateCommand(ResetPassword);
            _dialogs = dialogs;
        }

        async Task ResetPassword()
        {
            IsBusy = true;
            try
            {
                var dto = new ForgotPasswordModel()
                {
                    Email = Email,
                };
                
                // The email is sent exactly as entered, with no local check for blank input.
                var response = await _accountLogic.ForgotPassword(dto);
                await _dialogs.ShowDialog(response.Title, response.Message, null,
                    "OK");
                await Navigation.PopModalAsync();
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null,
                    "OK");
            }

            // Reached after both success and a LogicException, so IsBusy is cleared on either
            // path.
            IsBusy = false;
        }
    }
}
