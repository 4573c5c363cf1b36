// Stand-in for the Microsoft.AppCenter package (not served here): Start records the services it is
// given, the install id is a Guid kept in a file under the app data folder, the user id is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly object _lock = new object();

        /// <summary>The services passed to Start, in order.</summary>
        public static readonly List<Type> StartedServices = new List<Type>();

        /// <summary>The last user id set.</summary>
        public static string UserId { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            lock (_lock)
                StartedServices.AddRange(services);
            Write("start " + string.Join(", ", services.Select(s => s.Name)));
        }

        /// <summary>
        /// The id is made on first use and kept in the app data folder, so it stays the same for
        /// the install. The folder (LocalApplicationData, the app's own on the phone) is read from the
        /// environment on every call.
        /// </summary>
        public static Task<Guid> GetInstallIdAsync()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            var file = Path.Combine(folder, "appcenter-install-id");
            lock (_lock)
            {
                if (File.Exists(file) && Guid.TryParse(File.ReadAllText(file).Trim(), out Guid id))
                    return Task.FromResult(id);

                id = Guid.NewGuid();
                Directory.CreateDirectory(folder);
                File.WriteAllText(file, id.ToString());
                return Task.FromResult(id);
            }
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Write("user " + userId);
        }

        internal static void Write(string line) => Console.Error.WriteLine("[AppCenter] " + line);

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
    }
}
