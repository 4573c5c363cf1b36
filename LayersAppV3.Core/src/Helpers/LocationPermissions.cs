/*
 * Reports location readiness as NoPermissions, NoGps or Granted. The location permission is
 * checked before geolocation is enabled, so a missing permission is reported even when GPS is also
 * off. Any exception is reported as NoPermissions.
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;

namespace LayersAppV3.Core.Helpers
{
    public static class LocationPermissions
    {
        public enum LocationOption { NoGps = 0, NoPermissions = 1, Granted = 2 }

        public static async Task<LocationOption> CheckPermissionAndGps(IGeolocator geolocator, IPermissions permissions)
        {
            try
            {
                var status = await permissions.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                    return LocationOption.NoPermissions;

                if (!geolocator.IsGeolocationEnabled)
                    return LocationOption.NoGps;

                return LocationOption.Granted;
            }
            catch (Exception)
            {
                return LocationOption.NoPermissions;
            }
        }

        public static async Task<LocationOption> AskPermissionAndGps(IGeolocator geolocator, IPermissions permissions)
        {
            try
            {
                var status = await permissions.CheckPermissionStatusAsync(Permission.Location);
                // The user is asked only when the permission is not already granted.
                if (status != PermissionStatus.Granted)
                {
                    var results = await permissions.RequestPermissionsAsync(new[] { Permission.Location });
                    // The status is read again after the request rather than taken from the
                    // request's results.
                    status = await permissions.CheckPermissionStatusAsync(Permission.Location);
                }

                // Covers both a status granted beforehand and one granted by the request.
                if (status != PermissionStatus.Granted)
                    return LocationOption.NoPermissions;

                if (!geolocator.IsGeolocationEnabled)
                    return LocationOption.NoGps;

                return LocationOption.Granted;

            }
            catch (Exception)
            {
                return LocationOption.NoPermissions;
            }
        }
    }
}
