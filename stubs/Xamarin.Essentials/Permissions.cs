// Stand-in for Xamarin.Essentials (its served build only throws): Permissions answers what the
// phone stand-in grants; every permission is granted until the phone sets otherwise.
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        private static readonly ConcurrentDictionary<string, PermissionStatus> _statuses = new ConcurrentDictionary<string, PermissionStatus>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        /// <summary>
        /// What the phone's user grants for a permission, e.g.
        /// SetStatus&lt;Permissions.Camera&gt;(PermissionStatus.Denied). A request is answered
        /// with this status too, as the user's answer to the prompt.
        /// </summary>
        public static void SetStatus<TPermission>(PermissionStatus status) where TPermission : BasePermission, new() =>
            _statuses[typeof(TPermission).Name] = status;

        public abstract class BasePermission
        {
            public Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(_statuses.TryGetValue(GetType().Name, out var status) ? status : PermissionStatus.Granted);

            public Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }
    }
}
