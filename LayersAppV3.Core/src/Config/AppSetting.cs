/*
 * Loads configuration from an appsettings.json embedded in this assembly and deserializes it into
 * Configuration, which carries the service base URL and the App Center keys.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace LayersAppV3.Core.Config
{
    public class AppSettingsManager
    {
        private const string FileName = "appsettings.json";

        public static IConfiguration Init()
        {
            try
            {
                var assembly = typeof(AppSettingsManager).GetTypeInfo().Assembly;
                var ns = typeof(AppSettingsManager).Namespace;
                // The resource name is this class's namespace plus the file name, so the file must
                // be embedded under a matching manifest name; a missing resource yields a null
                // stream, and the reader then throws.
                var stream = assembly.GetManifestResourceStream(ns + "." + FileName);
                using (System.IO.StreamReader r = new System.IO.StreamReader(stream))
                {
                    var json = r.ReadToEnd();
                    var configuration = JsonConvert.DeserializeObject<Configuration>(json);
                    return configuration;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing resource or bad JSON, is reported to App Center
                // and Init returns null, so callers must handle a null configuration.
                Crashes.TrackError(ex);
                return default;
            }
        }
    }

    public class Configuration : IConfiguration
    {
        public string ServiceBaseUrl { get; set; }
        public string AppCenterAndroidKey { get; set; }
        public string AppCenterIOSKey { get; set; }
    }
}
