/*
 * Exposes the service base URL and per-platform App Center keys as settable strings.
 */
namespace LayersAppV3.Core.Config
{
    public interface IConfiguration
    {
        string ServiceBaseUrl { get; set; }
        string AppCenterAndroidKey { get; set; }
        string AppCenterIOSKey { get; set; }
    }
}
