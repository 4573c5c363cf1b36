// Stand-in for Xamarin.Essentials (its served build only throws): facts about this machine and the
// app, read where the machine keeps them.
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>The product name the firmware gives, else the machine name.</summary>
        public static string Model
        {
            get
            {
                const string productName = "/sys/class/dmi/id/product_name";
                var model = File.Exists(productName) ? File.ReadAllText(productName).Trim() : null;
                return string.IsNullOrEmpty(model) ? Environment.MachineName : model;
            }
        }
    }

    public static class DeviceDisplay
    {
        /// <summary>Kept for the phone stand-in to read; there is no screen to keep on here.</summary>
        public static bool KeepScreenOn { get; set; }
    }

    public static class VersionTracking
    {
        /// <summary>The version of the app's assembly (the one holding the Forms Application).</summary>
        public static string CurrentVersion => AppVersion.ToString(3);

        public static string CurrentBuild => AppVersion.Revision.ToString();

        private static Version AppVersion =>
            (Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly())?.GetName().Version ?? new Version(0, 0, 0, 0);
    }
}
