/*
 * Drives the sign-in screen: Email and Password carry data-annotation rules, LoginCommand calls
 * the account logic and on success records an analytics event and pops the modal this page sits
 * on, and the forgot-password and register commands push their pages on top of it.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace LayersAppV3.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region Fields

        private IAccountLogic _accountLogic;
        private readonly IDialogs _dialogs;
        private const string EMAILPATERN = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

        #endregion

        #region Commands

        public IAsyncDelegateCommand LoginCommand { get; set; }
        public IDelegateCommand ForgotPasswordCommand { get; set; }
        public IDelegateCommand RegisterCommand { get; set; }

        #endregion

        #region Properties

        private string email = null;
        [RegularExpression(EMAILPATERN, ErrorMessage = "EmailInvalidMessage")]
        [Required(ErrorMessage = "RequiredField")]
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                SetPropertyValue(ref email, value);
            }
        }

        private string password = null;
        [Required(ErrorMessage = "RequiredField")]
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                SetPropertyValue(ref password, value);
            }
        }

        #endregion

        #region Constructor

        public LoginViewModel(IAccountLogic accountLogic, IDialogs dialogs)
        {
            _accountLogic = accountLogic;

            // All three commands are built as AsyncDelegateCommand; ForgotPasswordCommand and
            // RegisterCommand are exposed through IDelegateCommand.
            LoginCommand = new AsyncDelegateCommand(Login);
            RegisterCommand = new AsyncDelegateCommand(Register);
            ForgotPasswordCommand = new AsyncDelegateCommand(ForgotPassword);

            _dialogs = dialogs;
        }
        #endregion

        #region Private Methods
        private async Task ForgotPassword()
        {
            // The page is created from the view model type and pushed on the non-modal stack, so
            // going back returns to this login page.
            await Navigation.PushAsync(ViewFactory.Instance.CreatePage(typeof(ForgotPasswordViewModel)));
        }

        /// <summary>
        /// Only LogicException is caught; any other exception escapes, but IsBusy is still reset
        /// to false.
        /// </summary>
        private async Task Login()
        {
            IsBusy = true;
            try
            {
                // A false result leaves the page open and shows no message from here. Only a
                // LogicException produces a dialog.
                if(await _accountLogic.Login(Email, Password))
                {
                    Analytics.TrackEvent("Login", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "DeviceId", CoreInit.InstallId }
                });
                    // The modal is popped only after the login result is true and the event has
                    // been recorded.
                    await Navigation.PopModalAsync();
                }
            }
            catch (LogicException exception)
            {
                Crashes.TrackError(exception);
                // The exception's own title and message are shown, and the finally block still
                // clears the busy flag.
                await _dialogs.ShowDialog(exception.Title, exception.Message, null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task Register()
        {
            await Navigation.PushAsync(ViewFactory.Instance.CreatePage(typeof(RegisterViewModel)));
        }
        #endregion
    }
}
