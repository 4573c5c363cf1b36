// Stand-in for the Plugin.Permissions package (not served here): CrossPermissions.Current reads the
// device's permissions from the Xamarin.Essentials stand-in, where the phone stand-in sets them, so
// both libraries give one answer.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Essentials = Xamarin.Essentials;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    internal class PermissionsImplementation : IPermissions
    {
        public async Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Convert(await Check(permission));

        /// <summary>The phone's answer to each prompt is the status it has set.</summary>
        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
                results[permission] = Convert(await Request(permission));
            return results;
        }

        private static Task<Essentials.PermissionStatus> Check(Permission permission) => permission switch
        {
            Permission.Location => Essentials.Permissions.CheckStatusAsync<Essentials.Permissions.LocationWhenInUse>(),
            _ => throw new ArgumentOutOfRangeException(nameof(permission))
        };

        private static Task<Essentials.PermissionStatus> Request(Permission permission) => permission switch
        {
            Permission.Location => Essentials.Permissions.RequestAsync<Essentials.Permissions.LocationWhenInUse>(),
            _ => throw new ArgumentOutOfRangeException(nameof(permission))
        };

        private static PermissionStatus Convert(Essentials.PermissionStatus status) =>
            status == Essentials.PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
    }
}
