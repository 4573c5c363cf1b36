/*
 * Root tab container that builds two navigation tabs from view models resolved out of the CoreInit
 * container, then switches between them on MessagingCenter messages. Init must run before the page
 * is used: it creates the layers tab at index 0 and the profile tab at index 1, reports progress
 * through InitProgressChanged, stores the layers view model in CoreInit, and registers the message
 * handlers. The tab switches and SetNavigationArgument rely on that call order and on those two
 * indexes. On appearing, the App Center install id is fetched when none is cached and stored in
 * CoreInit.
 */
using System;
using LayersAppV3.Controls.Popups;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.ViewModels;
using Microsoft.AppCenter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Unity;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.ViewModels.PersonalRoutes;
using LayersAppV3.Core.ViewModels.PersonalPoi;
using Xamarin.Essentials;

namespace LayersAppV3.Pages
{
    public partial class CustomTabbedPage : TabbedPage
    {
        public CustomTabbedPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with a percentage: 25 after the first tab is added and 100 after the second.
        /// </summary>
        public event EventHandler<int> InitProgressChanged;

        public void Init()
        {

            var translator =
                 (ITranslator)CoreInit.Container.Resolve(typeof(ITranslator));


            var mapViewModel = (LayersViewModel)CoreInit.Container.Resolve(typeof(LayersViewModel));

            // SetNavigationArgument reads this shared instance rather than the tab page, so it
            // depends on Init having stored it here.
            CoreInit.LayersViewModelInstance = mapViewModel;
            var firstPage = new NavigationPage(ViewFactory.Instance.CreatePage(mapViewModel))
            {
                IconImageSource = "tab_layers",
                Title = translator.Get("Layers"),
            };
            Children.Add(firstPage);

                InitProgressChanged?.Invoke(this, 25);

            var accountViewModel = (AccountViewModel)CoreInit.Container.Resolve(typeof(AccountViewModel));
            var secondPage = new NavigationPage(ViewFactory.Instance.CreatePage(accountViewModel))
            {
                IconImageSource = "tab_user",
                Title = translator.Get("Profile"),
            };
            Children.Add(secondPage);

            InitProgressChanged?.Invoke(this, 100);

            MessagingCenter.Subscribe<NotificationPage>(this, "SecondTabMessage", GoToSecondPage);

            // The same ProfileTab message from any of these four senders selects the profile tab;
            // the sender itself is ignored.
            MessagingCenter.Subscribe<InboxPersonalPoiViewModel>(this, "ProfileTab", GoToProfile);
            MessagingCenter.Subscribe<QrCodeHelper>(this, "ProfileTab", GoToProfile);
            MessagingCenter.Subscribe<LayersLogic>(this, "ProfileTab", GoToProfile);
            MessagingCenter.Subscribe<MyRoutesViewModel>(this, "ProfileTab", GoToProfile);
            MessagingCenter.Subscribe<RouteDetailViewModel>(this, "Map", GoToMap);
        }

        private async void GoToSecondPage(NotificationPage notifcationPage)
        {

            try
            {
                // The profile tab is selected first, so it is already showing when its messages
                // page opens.
                CurrentPage = Children[1];
                // The tab is a NavigationPage; the account page is its root.
                var vm = ((NavigationPage)CurrentPage).RootPage.BindingContext as AccountViewModel;
                await MainThread.InvokeOnMainThreadAsync(async () => {
                    await vm.OpenMessagesPage();
                });
            }
            catch (Exception e)
            {
                // Failures, including a root page whose context is not an AccountViewModel, are
                // tracked but not rethrown, unlike in BasePage.
                Crashes.TrackError(e);
            }

        }

        protected override async void OnAppearing()
        {
            try
            {
                var installId = CoreInit.InstallId;

                // Only asks App Center when no id is cached; the result is written to both the
                // local variable and CoreInit.InstallId.
                installId ??= CoreInit.InstallId = (await AppCenter.GetInstallIdAsync()).ToString();

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public void SetNavigationArgument(INavigationArgument argument)
        {
            CoreInit.LayersViewModelInstance.NavigationArgument = argument;
        }

        private void GoToMap(object obj)
        {
            CurrentPage = Children[0];
        }

        private void GoToProfile(object obj)
        {
            CurrentPage = Children[1];
        }

        
    }


}
