// Stand-in for the Plugin.Permissions package (not served here): the permissions interface and
// its enums.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }

    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}
