/*
 * Checks the three password fields through the base class's attribute-driven Validator, then
 * checks that the new password and its confirmation match before asking the account logic to
 * change it. Save is the only path through the page: a successful change closes the modal, while a
 * LogicException is logged and shown and the page stays open for another try.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Crashes;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Changes the signed-in user's password; shown modally from the settings page, and closed
    /// once the change is saved.
    /// </summary>
    public class ChangePasswordViewModel : BaseViewModel
    {
        /// <summary>
        /// The same rule as at registration: a digit, a lowercase and an uppercase letter, a symbol
        /// and at least 8 characters.
        /// </summary>
        private const string PASSWORDPATERN = @"^(?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[\W]).{8,}";

        private readonly IAccountLogic _accountLogic;
        private readonly IDialogs _dialogs;
        private readonly ITranslator _translator;

        private string currentPassword;
        [Required(ErrorMessage = "RequiredField")]
        public string CurrentPassword { get => currentPassword; set => SetPropertyValue(ref currentPassword, value); }

        private string password;
        [RegularExpression(PASSWORDPATERN, ErrorMessage = "PasswordInvalid")]
        [Required(ErrorMessage = "RequiredField")]
        public string Password { get => password; set => SetPropertyValue(ref password, value); }

        private string confirmPassword;
        /// <summary>
        /// ConfirmPassword has no pattern of its own; the equality check in Save holds it to the
        /// same rule as Password.
        /// </summary>
        [Required(ErrorMessage = "RequiredField")]
        public string ConfirmPassword { get => confirmPassword; set => SetPropertyValue(ref confirmPassword, value); }

        public IAsyncDelegateCommand SaveCommand { get; }

        public ChangePasswordViewModel(IAccountLogic accountLogic, IDialogs dialogs, ITranslator translator)
        {
            _accountLogic = accountLogic;
            _dialogs = dialogs;
            _translator = translator;
            SaveCommand = new AsyncDelegateCommand(Save);
        }

        private async Task Save()
        {
            // Validation runs first, so an empty field or a new password that fails the pattern
            // stops here; past this point Password is not null, which the Equals call relies on.
            if (!ValidateProperties())
                return;

            // This is an ordinal, case-sensitive comparison, so "Abc" and "abc" do not match.
            if (!Password.Equals(ConfirmPassword))
            {
                await _dialogs.ShowDialog(_translator.Get("PasswordDoesNotMatch"), _translator.Get("TryAgain"), null, "OK");
                return;
            }

            IsBusy = true;
            try
            {
                // The confirmation is sent as the new password; after the check above it equals
                // Password.
                await _accountLogic.ChangePassword(CurrentPassword, ConfirmPassword);
                await Navigation.PopModalAsync();
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            // This is reached after a successful change and after a handled LogicException alike.
            IsBusy = false;
        }
    }
}
