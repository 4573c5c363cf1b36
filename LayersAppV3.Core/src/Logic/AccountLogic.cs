/*
 * Wraps the account calls to the remote service: sign-in, registration, profile reads and edits,
 * password changes and availability updates for the POIs the user owns. Most operations read the
 * session token from the auth manager, send the request through the base class's
 * PerformServiceCall, and then map or return the result. Login and CreateAccount put the token and
 * credentials into the auth manager, and the other methods later read them back. Failures the code
 * detects itself surface as LogicException with a translated title and message.
 */
using Com.OneSignal.Abstractions;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersDTO;
using Microsoft.AppCenter;
using SelneNor.Core.Auth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.Logic
{
    public class AccountLogic : BaseLogic, IAccountLogic
    {
        readonly ISpacetimeService _service;
        readonly IAuthManager _authManager;
        readonly IAppSettings _settings;
        private readonly IOneSignal _oneSignal;
        private readonly IPreferences _preferences;
        private ITranslator _translator;
        public AccountLogic(IAuthManager authManager, IAppSettings settings, ITranslator translator, IServiceDataContext context, IOneSignal oneSignal, IPreferences preferences) : base(translator)
        {
            // The service is taken from the data context once, at construction, and every call
            // reuses it.
            _service = context.GetLayersService();
            _settings = settings;
            _authManager = authManager;
            _oneSignal = oneSignal;
            _preferences = preferences;
            _translator = translator;
        }

        public async Task<bool> Login(string email, string password)
        {
            // Empty fields are rejected before any network call, with ResultCode.ValuesMissing. A
            // server that returns no token gets ResultCode.Failed instead.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                throw new LogicException(
                    _translator.Get("RequiredFields"),
                    _translator.Get("UsePasswordAndEmailToLogIn"),
                            resultCode: Exceptions.ResultCode.ValuesMissing);

            // The App Center install id goes into the login request to identify this device to the
            // service.
            var deviceId = await AppCenter.GetInstallIdAsync();
            var userLogin = new UserLogin { Email = email, Password = password, DeviceId = deviceId.ToString() };
            var result = await PerformServiceCall(() => _service.Login(userLogin));
            // A null response, a null result and an empty token all count as a failed login, so
            // the method either returns true or throws and never returns false.
            if (string.IsNullOrEmpty(result?.GetResult()?.AuthenticationToken))
                throw new LogicException(
                    _translator.Get("LoginFailed"),
                    _translator.Get("SomethingWentWrongMessage"),
                    resultCode: Exceptions.ResultCode.Failed);

            // The push and telemetry ids use the lowercased email, but StoreCredentials receives
            // the email exactly as typed, so an address with capitals ends up in two forms.
            _oneSignal.SetExternalUserId(email.ToLowerInvariant());
            AppCenter.SetUserId(email.ToLowerInvariant());
            await _authManager.StoreCredentials(email, result.GetResult().AuthenticationToken, password, result.GetResult().UserId);

            return true;
        }

        public async Task<bool> CreateAccount(string email, string password, string name, DateTime date)
        {
            // Email, password and name must all be non-empty. Otherwise control falls to the
            // ValuesMissing exception at the end, which reuses the login message.
            if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(name))
            {
                var deviceId = await AppCenter.GetInstallIdAsync();
                // Every registration sends the same fixed terms-version string.
                var account = new MobileAccount
                {
                    Email = email,
                    Password = password,
                    Name = name,
                    DateOfBirth = date,
                    AcceptedTermsVersion = "V3.0"
                };

                var result = await PerformServiceCall(() => _service.Register(account));
                if (!string.IsNullOrEmpty(result?.GetResult()?.AuthenticationToken))
                {
                    // Unlike Login, registration also stores the name and sets no push or
                    // telemetry user id.
                    await _authManager.StoreCredentials(email, result.GetResult().AuthenticationToken, password, result.GetResult().UserId, name);
                    return true;
                }
                else
                {
                    throw new LogicException(
                        _translator.Get("RegistrationFailed"),
                        _translator.Get("SomethingWentWrongMessage"),
                        resultCode: Exceptions.ResultCode.Failed);
                }
            }

            throw new LogicException(
                    _translator.Get("RequiredFields"),
                    _translator.Get("UsePasswordAndEmailToLogIn"),
                    resultCode: Exceptions.ResultCode.ValuesMissing);
        }

        public async Task<List<OwnedPoiBindable>> GetOwnedPois()
        {
            // The token is used as returned, with no empty check, unlike GetAccount.
            var token = await _authManager.GetTokenAsync();

            var response = await PerformServiceCall(() => _service.GetOwnedPois(token));
            // Each returned POI becomes a bindable that copies the id, name and availability
            // figures. For example, a POI with capacity 40 and 12 free seats yields Capacity 40
            // and AvailableSeats 12.
            return response.GetResult().Select(p => new OwnedPoiBindable
                    {
                        PoiId = p.Id,
                        Name = p.Name,
                        AvailableSeats = p.PoiAvailability.AvailableSeats,
                        Capacity = p.PoiAvailability.Capacity,
                        Traffic = p.PoiAvailability.Traffic
                    }).ToList();
        }

        public async Task<MobileAccount> GetAccount()
        {
            var token = await _authManager.GetTokenAsync();
            // Without a token no request is made, and the method returns null rather than
            // throwing.
            if (!string.IsNullOrEmpty(token))
            {
                var response = await PerformServiceCall(() => _service.GetAccount(token));

                var account = response.GetResult();
                if (account != null)
                {
                    // Every successful read caches the name and picture URL in preferences under
                    // these keys.
                    _preferences.Set("UserName", account.Name);
                    _preferences.Set("ProfileUrl", account.ProfilePictureUrl);

                    return account;
                }
                else
                {
                    // A response with no account becomes an exception that carries the server's
                    // own title and message.
                    throw new LogicException(response.Title, response.Message,
                        resultCode: Exceptions.ResultCode.Failed);
                }

            }

            return null;
        }

        public async Task<ResponseMessage<string>> ForgotPassword(ForgotPasswordModel forgotPasswordModel)
        {
            // The caller's model is changed in place: its AppType is overwritten with the
            // configured filter type before sending.
            forgotPasswordModel.AppType = _settings.FILTERTYPE;
            return await PerformServiceCall(() => _service.ForgotPassword(forgotPasswordModel));
        }

        public async Task UploadProfilePicture(PostedContent content)
        {
            var token = await _authManager.GetTokenAsync();

            await PerformServiceCall(() => _service.UploadProfilePicture(token, content));
        }

        public async Task UpdateUserName(string name)
        {
            var token = await _authManager.GetTokenAsync();

            await PerformServiceCall(() => _service.UpdateName(token, name));
        }

        public async Task ChangePassword(string oldPassword, string passwordConfirm)
        {
            var token = await _authManager.GetTokenAsync();
            // The new password fills both Password and ConfirmPassword.
            var passwordChange = new ChangePassword() { CurrentPassword = oldPassword, ConfirmPassword = passwordConfirm, Password = passwordConfirm };

            await PerformServiceCall(() => _service.ChangePassword(token, passwordChange));

            // The stored password is updated only after the service call returns, so a call that
            // throws leaves the saved credentials unchanged.
            await _authManager.SetPassword(passwordConfirm);
        }

        public async Task<Poi> ChangePoiAvailability(OwnedPoiBindable oldState, OwnedPoiBindable newState)
        {
            var token = await _authManager.GetTokenAsync();
            // Both states are converted with ToPoi and sent together, and the Poi the service
            // returns is passed back.
            var stateModel = new NewPoiStateModel
            {
                OldState = oldState.ToPoi(),
                NewState = newState.ToPoi()
            };

            var response = await PerformServiceCall(() => _service.ChangePoiAvailability(token, stateModel));
            return response.GetResult();
        }

        public async Task<ProfileDataDto> GetAccountByUserId(string userId)
        {
            // This call goes straight to the service, without PerformServiceCall or a token.
            return await _service.GetAccountByUserId(userId);
        }
    }
}
