/*
 * Keeps the profile tab in step with the auth manager: each appearance reads whether a user is
 * signed in and, only then, loads the account through the account logic, clearing it otherwise.
 * The commands push pages through Navigation. A page that needs data from this tab gets it through
 * its view model, resolved from the container and filled before the page is built: the current
 * name and picture for profile editing, the owned POIs for their list, and the login state for
 * settings. Logout clears the same two properties that OnAppearing sets, so the tab changes
 * without waiting for the next appearance.
 */
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.ViewModels.PersonalPoi;
using LayersAppV3.Core.ViewModels.PersonalRoutes;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using SelneNor.Core.Auth;
using Unity;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// The profile tab: the signed-in account, or log in and register when there is none, and the
    /// way to the user's routes, owned locations, messages and settings.
    /// </summary>
    public class AccountViewModel : BaseViewModel
    {
        private readonly IAccountLogic _accountLogic;
        private readonly IAuthManager _authManager;
        private readonly IDialogs _dialogs;

        /// <summary>
        /// The setters go through SetPropertyValue, so the bound view is notified whenever the
        /// login state or the account changes.
        /// </summary>
        private bool _isLoggedIn;
        private MobileAccount _account;

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set => SetPropertyValue(ref _isLoggedIn, value);
        }

        public MobileAccount Account
        {
            get => _account;
            set => SetPropertyValue(ref _account, value);
        }

        public IAsyncDelegateCommand ChangeProfileCommand { get; }
        public IAsyncDelegateCommand LogoutCommand { get; }
        public IAsyncDelegateCommand LoginCommand { get; }
        public IAsyncDelegateCommand RegisterCommand { get; }
        public IAsyncDelegateCommand OpenRoutesCommand { get; }
        public IAsyncDelegateCommand MyPoisCommand { get; }
        public IAsyncDelegateCommand OpenMessagesCommand { get; }
        public IAsyncDelegateCommand SettingsCommand { get; }

        public AccountViewModel(IAccountLogic accountLogic, IAuthManager authManager, IDialogs dialogs)
        {
            _accountLogic = accountLogic;
            _authManager = authManager;
            _dialogs = dialogs;

            ChangeProfileCommand = new AsyncDelegateCommand(ChangeProfile);
            LogoutCommand = new AsyncDelegateCommand(Logout);
            LoginCommand = new AsyncDelegateCommand(() => OpenAccountPage(typeof(LoginViewModel)));
            RegisterCommand = new AsyncDelegateCommand(() => OpenAccountPage(typeof(RegisterViewModel)));
            OpenRoutesCommand = new AsyncDelegateCommand(OpenRoutes);
            MyPoisCommand = new AsyncDelegateCommand(OpenMyPois);
            OpenMessagesCommand = new AsyncDelegateCommand(OpenMessagesPage);
            SettingsCommand = new AsyncDelegateCommand(OpenSettings);
        }

        /// <summary>
        /// Runs on every appearance, so the tab is up to date after logging in, out or editing the
        /// profile.
        /// </summary>
        public override async Task OnAppearing()
        {
            // The login state is set before the early return, so a signed-out user sees the log in
            // and register buttons at once and no account request is made.
            IsLoggedIn = await _authManager.IsLoggedIn();
            if (!IsLoggedIn)
            {
                Account = null;
                return;
            }

            // IsBusy is cleared in finally, so a failed load leaves the page usable; on a
            // LogicException Account keeps its previous value, and the error is logged and shown.
            IsBusy = true;
            try
            {
                Account = await _accountLogic.GetAccount();
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task OpenMessagesPage()
        {
            await Navigation.PushAsync(ViewFactory.Instance.CreatePage(typeof(InboxPersonalPoiViewModel)));
        }

        private async Task ChangeProfile()
        {
            // The view model is resolved from the container so the current name and picture can be
            // copied in first; with no account the name is null, and an empty picture URL leaves
            // ProfilePicture as it was resolved.
            var vm = CoreInit.Container.Resolve<ChangeProfileViewModel>();
            vm.Name = Account?.Name;
            if (!string.IsNullOrEmpty(Account?.ProfilePictureUrl))
                vm.ProfilePicture = Account.ProfilePictureUrl;
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
        }

        private async Task Logout()
        {
            // The local state is cleared only after the auth manager's logout completes; if that
            // call throws, IsLoggedIn and Account keep their values.
            await _authManager.Logout();
            IsLoggedIn = false;
            Account = null;
        }

        /// <summary>
        /// Login and register open each other, so they come in a navigation page of their own.
        /// </summary>
        private async Task OpenAccountPage(Type viewModelType)
        {
            await Navigation.PushModalAsync(new NavigationPage(ViewFactory.Instance.CreatePage(viewModelType)));
        }

        private async Task OpenRoutes()
        {
            await Navigation.PushAsync(ViewFactory.Instance.CreatePage(typeof(MyRoutesViewModel)));
        }

        private async Task OpenMyPois()
        {
            // Ignores a second tap while the owned POIs are still loading; OnAppearing sets the
            // same IsBusy flag, so a tap during the account load is ignored too.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var vm = CoreInit.Container.Resolve<OwnedPoisListViewModel>();
                // The list is filled before the page is pushed, so a LogicException from the
                // download stops the navigation and only the dialog appears.
                vm.OwnedPoiList = new ObservableRangeCollection<OwnedPoiBindable>(await _accountLogic.GetOwnedPois());
                await Navigation.PushAsync(ViewFactory.Instance.CreatePage(vm));
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task OpenSettings()
        {
            // The login state is copied as it stands now, not bound, so a later change on this tab
            // does not reach a settings page that is already open.
            var vm = CoreInit.Container.Resolve<SettingsViewModel>();
            vm.IsLoggedIn = IsLoggedIn;
            await Navigation.PushAsync(ViewFactory.Instance.CreatePage(vm));
        }
    }
}
