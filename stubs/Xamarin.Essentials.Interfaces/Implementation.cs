// Stand-in for the Xamarin.Essentials.Interfaces package (not served here): implementations that
// hand each call to the Xamarin.Essentials stand-in.
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class ConnectivityImplementation : IConnectivity
    {
        public NetworkAccess NetworkAccess => Connectivity.NetworkAccess;
    }

    public class PreferencesImplementation : IPreferences
    {
        public void Set(string key, string value) => Preferences.Set(key, value);
    }
}
