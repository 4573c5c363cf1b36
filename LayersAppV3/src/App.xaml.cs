/*
 * Starts the app and routes its external entry points. The constructor fills the page and
 * view-model registry, initializes core services and shows the home page built from a
 * container-resolved view model. The lifecycle overrides forward each start, sleep and resume to
 * AppLifecycle and SessionManager and log an analytics event; OnStart also starts crash reporting,
 * analytics and push notifications. A received push becomes a pop-up page, and an app link is
 * matched by URL substring to either a new tabbed main page or a modal. Both of those paths act on
 * whatever MainPage currently is, including its busy flag.
 */
using System;
using System.Linq;
using Unity;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;
using System.Collections.Generic;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Dialogs;
using Com.OneSignal.Abstractions;
using LayersAppV3.Pages;
using LayersAppV3.Pages.Templates;
using LayersAppV3.Pages.PersonalPoi;
using LayersAppV3.Pages.PersonalRoutes;
using LayersAppV3.Pages.AugmentedReality;
using LayersAppV3.Core.Controls;
using Com.OneSignal;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.Templates;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core;
using LayersAppV3.Core.Logic.Interfaces;
using LayersDTO;
using Xfx;
using System.Threading.Tasks;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Services;
using LayersAppV3.Core.Mvvm.Interfaces;
using System.Drawing;
using Color = Xamarin.Forms.Color;
using System.Net.Http;
using LayersAppV3.Themes;
using MediaManager;
using System.Resources;
using System.CodeDom.Compiler;
using Xamarin.Essentials;
using Newtonsoft.Json;
using LayersAppV3.Core.ViewModels.PopUps;
using LayersAppV3.Controls.Popups;

namespace LayersAppV3
{
    public partial class App : Application
    {
        /// <summary>
        /// Holds the home page built in the constructor, which is also assigned to MainPage.
        /// </summary>
        private HomePage page;

        #region Public ctr
        public App()
        {
            // Loads the XAML-declared resources before anything else asks for styles or pages.
            InitializeComponent();

            // Must run before CreatePage below, because the factory can only build HomePage once
            // the HomePage to HomeViewModel pairing is registered.
            RegisterTypes();
             
            // Constructing CoreInit prepares CoreInit.Container, which the Resolve call below
            // depends on.
            new CoreInit();

            Services.Infrastructure.Init();

            // Force auto attach codecVideoView to videoView
            MediaManager.CrossMediaManager.Current.MediaPlayer.AutoAttachVideoView = true;

            // The screen manager is asked for the sensor-driven portrait orientation at launch.
            DependencyService.Get<IScreenManager>().ToSensorOrientation(AppScreenOrientation.Portrait);
            DependencyService.Get<INotificationService>().Initialize();

            // Resolving through the container, rather than constructing directly, lets the
            // container supply the view model's dependencies.
            HomeViewModel viewModel = (HomeViewModel)CoreInit.Container.Resolve(typeof(HomeViewModel));

            // The factory picks the page type from the view model's registered pairing and binds
            // it; the cast holds only while HomeViewModel stays paired with HomePage.
            page = (HomePage)ViewFactory.Instance.CreatePage(viewModel);
            MainPage = page;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Pairs each page with its view model so the factory can build a page from a view model
        /// instance. Register is used for pages and RegisterView for embedded views. A view model
        /// left out here cannot be turned into a page by CreatePage.
        /// </summary>
        private static void RegisterTypes()
        {
            ViewFactory.Instance.Register<LayersAppV3Page, LayersAppV3ViewModel>();
            ViewFactory.Instance.Register<PlaceSelectPage, PlaceSelectViewModel>();
            ViewFactory.Instance.Register<LayersPage, LayersViewModel>();
            ViewFactory.Instance.Register<LayerDetailPage, LayerDetailViewModel>();
            // Embedded views are registered apart from full pages.
            ViewFactory.Instance.RegisterView<Controls.PoiView, PoiViewViewModel>();
            ViewFactory.Instance.RegisterView<Controls.PersonalPoiView, LayersAppV3.Core.ViewModels.PersonalPoi.PersonalPoiPoiViewModel>();
            ViewFactory.Instance.RegisterView<Views.QROverlayView, QrOverlayViewModel>();
            ViewFactory.Instance.RegisterView<Controls.PoiAvailabilityView, PoiAvailabilityViewViewModel>();
            ViewFactory.Instance.RegisterView<Views.WaypointView, WaypointViewModel>();

            // templates
            ViewFactory.Instance.Register<PoiCarouselPage, PoiCarouselViewModel>();
            ViewFactory.Instance.Register<TextTemplate, TextTemplateViewModel>();
            ViewFactory.Instance.Register<ImageTemplate, ImageTemplateViewModel>();
            ViewFactory.Instance.Register<AudioTemplate, AudioTemplateViewModel>();

            ViewFactory.Instance.Register<TagSelectPage, TagSelectViewModel>();

            //account
            ViewFactory.Instance.Register<AccountPage, AccountViewModel>();
            ViewFactory.Instance.Register<OwnedPoisListPage, OwnedPoisListViewModel>();

            //Login Register forgot
            ViewFactory.Instance.Register<LoginPage, LoginViewModel>();
            ViewFactory.Instance.Register<RegisterPage, RegisterViewModel>();
            ViewFactory.Instance.Register<ForgotPasswordPage, ForgotPasswordViewModel>();
            ViewFactory.Instance.Register<ChangePasswordPage, ChangePasswordViewModel>();

            ViewFactory.Instance.Register<PoiAvailabilityPage, PoiAvailabilityViewModel>();
            ViewFactory.Instance.Register<ChangeProfilePage, ChangeProfileViewModel>();

            ViewFactory.Instance.Register<FilterPage, FilterViewModel>();

            ViewFactory.Instance.Register<AutomaticOpenRequestPage, AutomaticOpenViewModel>();

            // Pop-Up pages
            ViewFactory.Instance.Register<PopOverPage, PopUpViewModel>();
            // Fully qualified names separate these view models from same-named types reachable
            // through the file's using directives.
            ViewFactory.Instance.Register<TransitionPage, LayersAppV3.Core.ViewModels.PopUps.TransitionViewModel>();
            ViewFactory.Instance.Register<ProfileQrScannedPage, LayersAppV3.Core.ViewModels.PopUps.ProfileQrScannedViewModel>();

            ViewFactory.Instance.Register<OnboardingPage, OnboardingViewModel>();
            ViewFactory.Instance.Register<LanguageSelectionPage, LanguageSelectionViewModel>();

            ViewFactory.Instance.Register<CreatePersonalPoiPage, CreatePersonalPoiViewModel>();
            ViewFactory.Instance.Register<PickSpotPage, PickSpotViewModel>();
            ViewFactory.Instance.Register<InboxPersonalPoiPage, LayersAppV3.Core.ViewModels.PersonalPoi.InboxPersonalPoiViewModel>();

            ViewFactory.Instance.Register<NotificationPage, NotificationViewModel>();
            ViewFactory.Instance.Register<PersonalPoiMapPage, PersonalPoiMapViewModel>();

            ViewFactory.Instance.Register<GenerateQRPage, GenerateQRViewModel>();

            ViewFactory.Instance.Register<CreatePersonalRoutePage, LayersAppV3.Core.ViewModels.PersonalRoutes.CreatePersonalRouteViewModel>();
            ViewFactory.Instance.Register<SavePersonalRoutePage, LayersAppV3.Core.ViewModels.PersonalRoutes.SavePersonalRouteViewModel>();
            ViewFactory.Instance.Register<MyRoutesPage, LayersAppV3.Core.ViewModels.PersonalRoutes.MyRoutesViewModel>();


            ViewFactory.Instance.Register<QrManualInputPage, QrManualInputViewModel>();

            // This pairing is what lets the constructor turn the resolved HomeViewModel into its
            // HomePage.
            ViewFactory.Instance.Register<HomePage, HomeViewModel>();

            ViewFactory.Instance.Register<RouteDetailPage, LayersAppV3.Core.ViewModels.PersonalRoutes.RouteDetailViewModel>();
            ViewFactory.Instance.Register<SettingsPage, SettingsViewModel>();


            //AR
            ViewFactory.Instance.Register<ArPage, LayersAppV3.Core.ViewModels.AugmentedReality.ArViewModel>();
            ViewFactory.Instance.Register<InventoryPage, LayersAppV3.Core.ViewModels.AugmentedReality.InventoryViewModel>();
            ViewFactory.Instance.Register<DiscountDetailPage, LayersAppV3.Core.ViewModels.AugmentedReality.DiscountDetailViewModel>();
            ViewFactory.Instance.Register<DiscountExchangedPage, LayersAppV3.Core.ViewModels.AugmentedReality.DiscountExchangedViewModel>();
            ViewFactory.Instance.Register<ArMapPage, LayersAppV3.Core.ViewModels.AugmentedReality.ArMapViewModel>();
            ViewFactory.Instance.Register<LogBookPage, LayersAppV3.Core.ViewModels.AugmentedReality.LogBookViewModel>();

            ViewFactory.Instance.Register<DiscountVoucherPage, DiscountVoucherViewModel>();
            ViewFactory.Instance.Register<ImageShowCasePage, ImageShowCaseViewModel>();

            ViewFactory.Instance.Register<ReportPage, ReportViewModel>();
            ViewFactory.Instance.Register<ScreenshotPreviewPage, LayersAppV3.Core.ViewModels.Templates.ScreenshotPreviewViewModel>();
            

            ViewFactory.Instance.Register<AccountLayersPage, AccountLayersViewModel>();

            //register routes for navigation
            Routing.RegisterRoute("temp", typeof(LayersAppV3Page));
        }
        /// <summary>
        /// Runs on each cold start. The session is first marked awake and the location permission
        /// rechecked, then the analytics and crash reporting services and push notifications are
        /// started.
        /// </summary>
        protected override void OnStart()
        {
            AppLifecycle.EmitOnStart(this);
            SessionManager.SetIsSleeping(false);
            SessionManager.CheckLocationAlwaysAuthorized();
            AppCenter.Start("android=<ANDROID_APP_SECRET>;" +
                  "ios=<IOS_APP_SECRET>",
                  typeof(Analytics), typeof(Crashes));
            // Incoming pushes go to HanldeNotifaction, and pushes arriving while the app is in the
            // foreground are still shown as system notifications.
            OneSignal.Current.StartInit("<ONESIGNAL_APP_ID>")
                .HandleNotificationReceived(new NotificationReceived(HanldeNotifaction))
                .InFocusDisplaying(OSInFocusDisplayOption.Notification)
                .EndInit();

            // The stored email links this device to the same user in both push and crash
            // reporting. It is lowercased so case differences map to one ID, and the step is
            // skipped when no email is saved.
            var userEmail = Preferences.Get("Email", string.Empty);
            if (!string.IsNullOrEmpty(userEmail))
            {
                OneSignal.Current.SetExternalUserId(userEmail.ToLowerInvariant());
                AppCenter.SetUserId(userEmail.ToLowerInvariant());
            }

            // The time is written with DateTime.ToString, so its format follows the device
            // culture.
            Analytics.TrackEvent("OnStart", new Dictionary<string, string> {
                { "DeviceId",  CoreInit.InstallId },
                { "UTC time", DateTime.UtcNow.ToString() }
            });

            ThemeHelper.ChangeTheme(); // Changes the AppTheme and updates styles.

            // AR support is checked again on each start and resume, so the session reflects the
            // current device state.
            SessionManager.VerifyArSupport();
        }

        /// <summary>
        /// Expects the payload's additional data to hold a serialized Notification as the value of
        /// its first entry. If there is no entry, the default pair's null Value throws on ToString,
        /// and that, like bad JSON, ends in the catch, which reports the error instead of crashing.
        /// </summary>
        private void HanldeNotifaction (OSNotification notification)
        {
            try
            {
                Dictionary<string, object> addData = notification.payload.additionalData;
                string json = addData.FirstOrDefault().Value.ToString();

                LayersDTO.Notification notif = JsonConvert.DeserializeObject<LayersDTO.Notification>(json);

                NotificationViewModel viewModel = new NotificationViewModel(notif);
                // The pop-up service is given the page first and only then asked to show it, so
                // this order must stay.
                DependencyService.Get<IPopUpPageService>().InitPopUpPage(ViewFactory.Instance.CreatePage(viewModel));
                DependencyService.Get<IPopUpPageService>().ShowPopUpPage();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Console.WriteLine(ex);
            }

        }

        /// <summary>
        /// Marks the session as sleeping so other code can see the app is in the background, then
        /// logs the event with the same fields as start and resume.
        /// </summary>
        protected override void OnSleep()
        {
            AppLifecycle.EmitOnSleep(this);
            SessionManager.SetIsSleeping(true);
            Analytics.TrackEvent("OnSleep", new Dictionary<string, string> {
                { "DeviceId",  CoreInit.InstallId },
                { "UTC time", DateTime.UtcNow.ToString() }
            });
        }

        /// <summary>
        /// Mirrors OnStart for a warm return: the session is marked awake, location permission and
        /// AR support are rechecked, but the services started in OnStart are not started again.
        /// </summary>
        protected override void OnResume()
        {
           
            AppLifecycle.EmitOnResume(this);
            SessionManager.SetIsSleeping(false);
            SessionManager.CheckLocationAlwaysAuthorized();
            Analytics.TrackEvent("OnResume", new Dictionary<string, string> {
                { "DeviceId",  CoreInit.InstallId },
                { "UTC time", DateTime.UtcNow.ToString() }
            });

            SessionManager.VerifyArSupport();
        }

        /// <summary>
        /// The whole URL is lowercased before parsing, which GUID parsing tolerates. The work runs
        /// through Task.Run, which is why later UI changes go through MainThread. A LogicException,
        /// such as a bad id, becomes an OK dialog. Any other exception, including an unmatched URL,
        /// is only reported with the URL attached.
        /// </summary>
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            try
            {
                await Task.Run(async () => await OnAppLinkAsync(uri.AbsoluteUri.ToLower()));
            }
            catch (LogicException lex)
            {
                LayersAppV3.Core.Dialogs.IDialogs dialogs = (LayersAppV3.Core.Dialogs.IDialogs)CoreInit.Container.Resolve(typeof(LayersAppV3.Core.Dialogs.IDialogs));
                await dialogs.ShowDialog(lex.Title, lex.Message, null, "OK");
            }
            catch (Exception ex)
            {
                Dictionary<string, string> additional = new Dictionary<string, string>
                {
                    { "Url", uri?.AbsoluteUri }
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, additional);
            }
        }
        /// <summary>
        /// The id is the text after the last slash. A link ending in share/layer/abc gives "abc",
        /// which fails GUID parsing, and a trailing slash gives an empty id. Branches are tested in
        /// order by substring, and the first match wins. Each branch turns the busy flag off before
        /// it changes MainPage, because TrySetIsBusy acts on the view model of whatever page is
        /// current.
        /// </summary>
        private async Task OnAppLinkAsync(string url)
        {
            TrySetIsBusy(true);
            string id = url.Split('/').Last();
            DeeplinkHelper helper = new DeeplinkHelper();

            // Joins the shared location, then confirms with translated title and message texts.
            // The busy flag is cleared only after the dialog returns.
            if (url.Contains("share/mylocation/"))
            {
                await helper.JoinLocationLinkAsync(id);
                LayersAppV3.Core.Dialogs.IDialogs dialogs = (LayersAppV3.Core.Dialogs.IDialogs)CoreInit.Container.Resolve(typeof(LayersAppV3.Core.Dialogs.IDialogs));
                ITranslator translator = (ITranslator)CoreInit.Container.Resolve(typeof(ITranslator));
                await dialogs.ShowDialog(translator.Get("JoinQrSuccessTitle"), translator.Get("JoinQrSuccessMsg"), null, "OK");
                TrySetIsBusy(false);
            }
            else if (url.ToLower().Contains("share/layer/") || url.ToLower().Contains("share/game"))
            {
                // Leftover modals are removed first, so the new tabbed root is not hidden beneath
                // them.
                await PopAllModals();
                if (!Guid.TryParse(id, out Guid layerId))
                    throw new LogicException("invalid id", null, null, ResultCode.Unknown);
                // The tabbed page is built and given the layer id as its navigation argument
                // before it becomes the main page, so it can act on the link when shown.
                CustomTabbedPage newPage = new CustomTabbedPage();
                newPage.Init();
                newPage.SetNavigationArgument(new QrLayerIdArgument(layerId));
                TrySetIsBusy(false);
                await MainThread.InvokeOnMainThreadAsync<Page>(() => MainPage = newPage);
            }
            else if (url.ToLower().Contains("/share/discount/"))
            {
                await PopAllModals();
                // The callback lets the discount page close itself later by popping its own modal
                // on the main thread.
                Page newPage = helper.GetDiscountLinkPage(id, async () =>
                    await MainThread.InvokeOnMainThreadAsync(async () => await MainPage.Navigation.PopModalAsync()));
                TrySetIsBusy(false);
                // Over the page shown, which is the home page only until the tabs or a link replace it.
                await MainThread.InvokeOnMainThreadAsync(async () => await MainPage.Navigation.PushModalAsync(newPage));
            }
            else if (url.ToLower().Contains("/share/account/"))
            {
                // Same flow as the layer branch, but the argument carries an account id.
                await PopAllModals();
                if (!Guid.TryParse(id, out Guid accountId))
                    throw new LogicException("invalid id", null, null, ResultCode.Unknown);
                CustomTabbedPage newPage = new CustomTabbedPage();
                newPage.Init();
                newPage.SetNavigationArgument(new QrAccountArgument(accountId));
                TrySetIsBusy(false);
                await MainThread.InvokeOnMainThreadAsync<Page>(() => MainPage = newPage);
            }
            else
            {
                // A URL matching no pattern clears the busy flag and throws, which the caller
                // reports without showing a dialog.
                TrySetIsBusy(false);
                throw new ArgumentNullException("Malformed discount code");
            }
        }

        /// <summary>
        /// Only a BaseViewModel has the flag; a page bound to anything else is left unchanged.
        /// </summary>
        private void TrySetIsBusy(bool isBusy)
        {
            if (MainPage.BindingContext is BaseViewModel viewModel)
                viewModel.IsBusy = isBusy;
        }

        #endregion

        /// <summary>
        /// Modals are popped one at a time without animation until the stack of the page shown is
        /// empty.
        /// </summary>
        private async Task PopAllModals()
        {
            // Runs on the main thread because callers come from the background task started by the
            // app link handler. The stack is re-read after each pop, so the loop ends once it is
            // empty.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                while (MainPage.Navigation.ModalStack.Any()) await MainPage.Navigation.PopModalAsync(false);
            });
           
        }
    }
}
