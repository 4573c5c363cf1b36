/*
 * Builds the app's Unity dependency container and exposes it, together with a few app-wide values,
 * through static members. Constructing CoreInit replaces the static Container and registers
 * services, logic classes, preferences, configuration, the local and place data contexts,
 * OneSignal, and the permission and geolocation plugins. Code such as DeeplinkHelper resolves from
 * CoreInit.Container, so this constructor must run before that code. Types registered with
 * RegisterType and no lifetime manager give a new instance per resolve. The preferences,
 * configuration, data contexts and save/load service are single shared objects.
 */
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using LayersAppV3.Core.Config;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Mvvm.Services;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Theme;
using LayersAppV3.Core.Utilities;
using static LayersAppV3.Core.Utilities.BaseAppConfiguratuion;
using LayersAppV3.Core.Utilities.Interfaces;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SelneNor.Core.Auth;
using SelneNor.Core.Mvvm.Interfaces;
using Unity;
using Unity.Lifetime;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.Init
{
    public class CoreInit
    {
        /// <summary>
        /// Null until a CoreInit is constructed; each construction replaces it with a fresh, newly
        /// filled container.
        /// </summary>
        public static IUnityContainer Container = null;
        /// <summary>
        /// Not assigned in this class; DeeplinkHelper polls it until its search list control has
        /// layers.
        /// </summary>
        public static LayersViewModel LayersViewModelInstance { get; set; }
        public static Theme.Theme MapTheme { get; set; }
        
        public static string InstallId { get; set; }
        
        public CoreInit()
        {
            Container = new UnityContainer();

            #region Services

            Container.RegisterType<IAppSettings, AppSettings>();
            Container.RegisterType<IViewModelNavigation, ViewModelNavigation>();
            Container.RegisterType<IDependencyService, DependencyServiceWrapper>();
            Container.RegisterType<ITranslator, Translator>();
            // ViewFactory.Instance itself is registered, so resolving IViewFactory yields the same
            // object that code gets from ViewFactory.Instance.
            Container.RegisterInstance(typeof(IViewFactory), ViewFactory.Instance);
            Container.RegisterType<IDialogs, Dialogs.Dialogs>();
            Container.RegisterType<ITranslator, Translator>();
            Container.RegisterType<IAuthManager, AuthManager>();

            #endregion

            Container.RegisterType<IServiceDataContext, ServiceDataContext>();
            Container.RegisterType<IConnectivity, ConnectivityImplementation>();
            
            #region Logics

            Container.RegisterType<IPersonalPoiLogic, PersonalPoiLogic>();
            Container.RegisterType<IAccountLogic, AccountLogic>();
            Container.RegisterType<IQrScanner, QrScanner>();
            Container.RegisterType<IDiscountLogic, DiscountLogic>();
            Container.RegisterType<ITransactionLogic, TransactionLogic>();
            Container.RegisterType<IQrService, QrService>();
            Container.RegisterType<ILayerDownloadModel, LayerDownloadModel>();
            Container.RegisterType<ILayersLogic, LayersLogic>();
            Container.RegisterType<IScreenshotLogic,ScreenshotLogic>();
            Container.RegisterType<IPoiAvailabilityLogic,PoiAvailabilityLogic>();
            Container.RegisterType<IPersonalRouteLogic, PersonalRouteLogic>();
            Container.RegisterType<IGeolocationLogic, GeolocationLogic>();
            Container.RegisterType<IAnswerLogic, AnswerLogic>();
            Container.RegisterType<IArLogic, ArLogic>();
            Container.RegisterType<IInventoryLogic, InventoryLogic>();
            Container.RegisterType<ILogBookLogic, LogBookLogic>();
            Container.RegisterType<IOfflineLogic, OfflineLogic>();
            Container.RegisterType<IArGameProgressionLogic, ArGameProgressionLogic>();
            Container.RegisterType<IReportLogic, ReportLogic>();
            
            #endregion

            #region Xamarin essential Library

            Container.RegisterSingleton<IPreferences, PreferencesImplementation>();
            #endregion
            
            #region Configuration
            // AppSettingsManager.Init runs once per construction, and its result is shared by
            // every IConfiguration resolve.
            var config = AppSettingsManager.Init();
            Container.RegisterInstance<IConfiguration>(config);
            #endregion

            #region DataAccess

            // Built once with the default BaseAppConfiguration and registered as the shared
            // ILocalDataContext.
            LocalDataContext dataContext = new LocalDataContext(new BaseAppConfiguration());
            Container.RegisterInstance<ILocalDataContext>(dataContext);
            // LayerDownloadModel takes the concrete type, and gets the same shared instance.
            Container.RegisterInstance(dataContext);
            
            #endregion
            
            #region OneSignal
            // The factory reads OneSignal.Current at each resolve instead of capturing it during
            // construction.
            Container.RegisterFactory<IOneSignal>(c => OneSignal.Current);
            #endregion
            
            #region SaveAndLoad

            // DependencyService.Get runs during construction, so the platform ISaveAndLoad
            // implementation is looked up once and that single object is shared.
            Container.RegisterInstance<ISaveAndLoad>(DependencyService.Get<ISaveAndLoad>());

            #endregion
            
            #region Plugins

            //Permissions
            Container.RegisterFactory<IPermissions>(c => CrossPermissions.Current);
            
            //Geolocation
            Container.RegisterFactory<IGeolocator>(c => CrossGeolocator.Current);

            #endregion
            
            // The place data context gets its own BaseAppConfiguration named Places.db3, separate
            // from the local data context above.
            Container.RegisterInstance<IPlaceDataContext>(new PlaceDataContext(new BaseAppConfiguration("Places.db3")));
        }
    }
}
