// Stand-in for the Microsoft.AppCenter.Analytics package (not served here): every event is kept
// in Events and written as one line to standard error.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>The events tracked, in order (lock the list to read it while the app runs).</summary>
        public static readonly List<(string Name, IDictionary<string, string> Properties)> Events =
            new List<(string Name, IDictionary<string, string> Properties)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            // A copy, so later changes to the caller's dictionary do not alter what was sent.
            var sent = properties == null ? null : new Dictionary<string, string>(properties);
            lock (Events)
                Events.Add((name, sent));
            AppCenter.Write("event " + name + AppCenter.Format(sent));
        }
    }
}
