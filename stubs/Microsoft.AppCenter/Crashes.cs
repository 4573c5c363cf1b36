// Stand-in for the Microsoft.AppCenter.Crashes package (not served here): every error is kept in
// Errors and written as one line to standard error.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>The errors tracked, in order (lock the list to read it while the app runs).</summary>
        public static readonly List<(Exception Error, IDictionary<string, string> Properties)> Errors =
            new List<(Exception Error, IDictionary<string, string> Properties)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var sent = properties == null ? null : new Dictionary<string, string>(properties);
            lock (Errors)
                Errors.Add((exception, sent));
            AppCenter.Write("error " + exception?.GetType().FullName + ": " + exception?.Message + AppCenter.Format(sent));
        }
    }
}
