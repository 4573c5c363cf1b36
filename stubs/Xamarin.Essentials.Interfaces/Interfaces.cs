// Stand-in for the Xamarin.Essentials.Interfaces package (not served here): the interfaces the app
// injects instead of calling the static Essentials classes.
namespace Xamarin.Essentials.Interfaces
{
    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
    }

    public interface IPreferences
    {
        void Set(string key, string value);
    }
}
