using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Logic.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.Helpers
{
    /// <summary>
    /// State of the running app shared by all pages, kept for the app's lifetime.
    /// </summary>
    public static class SessionManager
    {
        /// <summary>
        /// Whether the device can show AR, as last checked by VerifyArSupport.
        /// </summary>
        public static ARSupport ArSupport { get; private set; }

        /// <summary>
        /// Set once a location has been obtained.
        /// </summary>
        public static bool LocationAuthorized { get; set; }

        /// <summary>
        /// Whether the location may be used in the background too, as last checked by
        /// CheckLocationAlwaysAuthorized.
        /// </summary>
        public static bool LocationAlwaysAuthorized { get; private set; }

        public static bool IsSleeping { get; private set; }

        /// <summary>
        /// The POI a tapped notification asked to open, until it has been opened or dismissed.
        /// </summary>
        public static string PoiIdToOpenAfterNotification { get; set; }

        /// <summary>
        /// The POIs of the layer shown on the map.
        /// </summary>
        public static ObservableRangeCollection<PoiBindable> CurrentPoiBindables { get; } = new ObservableRangeCollection<PoiBindable>();

        public static void SetIsSleeping(bool isSleeping) => IsSleeping = isSleeping;

        public static async Task CheckLocationAlwaysAuthorized()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
            LocationAlwaysAuthorized = status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Asks the device; None when it cannot tell.
        /// </summary>
        public static void VerifyArSupport() =>
            ArSupport = DependencyService.Get<ISystemInfo>()?.HasArSupport() ?? ARSupport.None;

        /// <summary>
        /// The nearest current POI that can be opened and whose radius the position is in; null
        /// when there is none.
        /// </summary>
        public static PoiBindable GetClosestPoi(Plugin.Geolocator.Abstractions.Position userPosition) =>
            CurrentPoiBindables.GetClosestPoi(userPosition, new List<string>());

        public static void ResetPoiToOpenAfterNotification() => PoiIdToOpenAfterNotification = null;
    }
}
