/*
 * Loads the user's personal routes into a bindable list each time the page appears, and offers
 * commands to open, add or delete a route or to go to login. OnAppearing clears Routes, refills it
 * from IPersonalRouteLogic and sets EmptyRoutes from the result. Delete and open check and set
 * IsBusy, so either one is ignored while a load or another busy action is running. Opening a route
 * resolves a RouteDetailViewModel from the container, gives it the Route and pushes its page
 * modally. Errors from the logic layer are tracked and shown in a dialog; other errors during load
 * are only tracked.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO.PersonalRoute;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SelneNor.Core.Auth;
using Xamarin.Forms;
using Unity;

namespace LayersAppV3.Core.ViewModels.PersonalRoutes
{
    public class MyRoutesViewModel : BaseViewModel
    {
        private readonly IPersonalRouteLogic _personalRouteLogic;
        private readonly IDialogs _dialogs;
        private readonly IAuthManager _authManager;

        private bool _isLoggedIn;
        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set => SetPropertyValue(ref _isLoggedIn, value);
        }

        /// <summary>
        /// Starts as true, so the empty state shows until the first load finishes and proves
        /// otherwise.
        /// </summary>
        private bool _emptyRoutes = true;
        public bool EmptyRoutes
        {
            get => _emptyRoutes;
            set => SetPropertyValue(ref _emptyRoutes, value);
        }

        /// <summary>
        /// Items are added and removed in place rather than the collection being replaced, so bound
        /// list views see each change.
        /// </summary>
        public ObservableCollection<Route> Routes { get; set; } = new ObservableCollection<Route>();

        public IAsyncDelegateCommand<Route> OpenRouteDetailCommand { get; set; }
        public IDelegateCommand LoginCommand { get; set; }
        public IAsyncDelegateCommand AddRouteCommand { get; set; }
        public IAsyncDelegateCommand<Route> DeleteRouteCommand { get; set; }

        public MyRoutesViewModel(IPersonalRouteLogic personalRouteLogic, IDialogs dialogs, IAuthManager authManager)
        {
            _personalRouteLogic = personalRouteLogic;
            _dialogs = dialogs;
            _authManager = authManager;

            InitProperties();
            InitCommand();
        }

        public override async Task OnAppearing()
        {
            // The outer finally clears IsBusy even if the error dialog in the inner catch throws.
            IsBusy = true;
            try
            {
                try
                {
                    // Cleared before the fetch, so a page that appears again shows no duplicates;
                    // if the fetch fails, the list stays empty.
                    Routes.Clear();

                    var routes = await _personalRouteLogic.GetPersonalRoutes();

                    // A null result adds nothing, and EmptyRoutes then becomes true instead of the
                    // call throwing.
                    routes?.ForEach(r => Routes.Add(r));

                    EmptyRoutes = !Routes.Any();
                }
                catch (LogicException e)
                {
                    Crashes.TrackError(e);
                    await _dialogs.ShowDialog(e.Title, e.Message);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        #region Private
        private void InitProperties() { }

        private void InitCommand()
        {
            AddRouteCommand = new AsyncDelegateCommand(AddRoute);
            LoginCommand = new DelegateCommand(Login);
            OpenRouteDetailCommand = new AsyncDelegateCommand<Route>(OpenDetailRoute);
            DeleteRouteCommand = new AsyncDelegateCommand<Route>(Delete);
        }

        private async Task Delete(Route route)
        {
            Analytics.TrackEvent("Delete Route", new System.Collections.Generic.Dictionary<string, string>
            {
                {"Id", route.Id},
                {"Name", route.Name},
                {"DeviceId", CoreInit.InstallId}
            });

            // Ignores the delete while another busy operation is running.
            if(IsBusy) return;
            IsBusy = true;

            try
            {
                await _personalRouteLogic.DeleteRoute(route.Id);
                // The item is removed only after the delete call returns, so a delete that throws
                // leaves the route in the list.
                Routes.Remove(route);
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void Login()
        {
            // Broadcasts a "ProfileTab" message with this view model as sender; this class
            // performs no navigation itself.
            MessagingCenter.Send(this, "ProfileTab");
        }

        private async Task AddRoute()
        {
            // The create page is wrapped in a NavigationPage so the modal gets its own navigation
            // stack.
            await Navigation.PushModalAsync(new NavigationPage(ViewFactory.Instance.CreatePage(typeof(CreatePersonalRouteViewModel))));
        }

        private async Task OpenDetailRoute(Route route)
        {
            if(IsBusy) return;

            IsBusy = true;

            Analytics.TrackEvent("Open Route from myroutes", new System.Collections.Generic.Dictionary<string, string>
            {
                {"Id", route.Id},
                {"Name", route.Name},
                {"DeviceId", CoreInit.InstallId}
            });

            // Resolving through the container injects the detail view model's dependencies; Route
            // must be set before its page appears, because its OnAppearing reads Route to draw
            // lines and pins.
            var vm = (RouteDetailViewModel)CoreInit.Container.Resolve(typeof(RouteDetailViewModel));
            vm.Route = route;
            var page = await ViewFactory.Instance.CreatePageAsync(vm);
            await Navigation.PushModalAsync(page);

            IsBusy = false;
        }
        #endregion
    }
}
