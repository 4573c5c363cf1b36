/*
 * Backs a registration form whose bound properties carry validation attributes.
 * CreateAccountCommand validates them, checks that the two passwords match and that the name is
 * not too long, then asks the account logic to create the account. On success it records an
 * analytics event and closes the modal page. LoginCommand instead pushes a login page.
 */
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading.Tasks;
using Unity;

namespace LayersAppV3.Core.ViewModels
{
  public class RegisterViewModel : BaseViewModel
  {

    private IAccountLogic _accountLogic;
    private IDialogs _dialogs;
    private ITranslator _translator;

    private string email = null;
    private const string EMAILPATERN = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
    [RegularExpression(EMAILPATERN, ErrorMessage = "EmailInvalidMessage")]
    [Required(ErrorMessage = "RequiredField")]
    public string Email { get => email; set { SetPropertyValue(ref email, value); } }

    private string name = null;
    [Required(ErrorMessage = "RequiredField")]
    public string Name { get => name; set { SetPropertyValue(ref name, value); } }

    private string password = null;
    /// <summary>
    /// Needs at least one digit, one lowercase letter, one uppercase letter, one non-word
    /// character, and eight or more characters in total; for example "Abcdef1!" passes.
    /// </summary>
    private const string PASSWORDPATERN = @"^(?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[\W]).{8,}";
    [RegularExpression(PASSWORDPATERN, ErrorMessage = "PasswordInvalid")]
    [Required(ErrorMessage = "RequiredField")]
    public string Password { get => password; set { SetPropertyValue(ref password, value); } }

    private string passwordConfirm = null;
    [Required(ErrorMessage = "RequiredField")]
    public string PasswordConfirm { get => passwordConfirm; set { SetPropertyValue(ref passwordConfirm, value); } }

    private static CultureInfo ci = CultureInfo.InvariantCulture;
    /// <summary>
    /// Starts as January 1, 2000; the format string uses the same spaced slashes as the text being
    /// parsed.
    /// </summary>
    private DateTime dateOfBirth = DateTime.ParseExact("01 / 01 / 2000", "MM / dd / yyyy", ci);
    public DateTime DateOfBirth { get => dateOfBirth; set { SetPropertyValue(ref dateOfBirth, value); } }
    public IAsyncDelegateCommand CreateAccountCommand { get; }
    public IAsyncDelegateCommand LoginCommand { get; set; }

    public RegisterViewModel(IAccountLogic accountLogic, ITranslator translator, IDialogs dialogs)
    {
      CreateAccountCommand = new AsyncDelegateCommand(CreateAccount);
      LoginCommand = new AsyncDelegateCommand(Login);
      this._accountLogic = accountLogic;
      this._dialogs = dialogs;
      this._translator = translator;
    }

    private async Task CreateAccount()
    {
      try
      {
        // A failed validation returns before the IsBusy reset at the end.
        if (!ValidateProperties())
          return;

        // When the passwords differ, no dialog is shown and the method only clears IsBusy.
        if (Password.Equals(PasswordConfirm))
        {
          if (Name.Length > 100)
          {
            // A name over 100 characters shows a translated dialog and returns before IsBusy is
            // set.
            await _dialogs.ShowDialog(_translator.Get("NameTooLong"), _translator.Get("NameShorter"), null, "OK");
            return;
          }

          IsBusy = true;
          if (await _accountLogic.CreateAccount(Email, Password, Name, DateOfBirth))
          {
            Analytics.TrackEvent("Register", new Dictionary<string, string>(){
              { "DeviceId", CoreInit.InstallId }
            });
            // A false result from CreateAccount leaves the page open.
            await Navigation.PopModalAsync();
          }
        }
      }
      catch (LogicException ex)
      {
        Crashes.TrackError(ex);
        await _dialogs.ShowDialog(ex.Title, ex.Message, null, "OK");
      }
      IsBusy = false;
    }

    private async Task Login()
    {
      await Navigation.PushAsync(ViewFactory.Instance.CreatePage(typeof(LoginViewModel)));
    }
  }
}
