// Stand-in for the Com.OneSignal package (not served here): the interface and the notification
// types the app's handler reads.
using System;
using System.Collections.Generic;

namespace Com.OneSignal.Abstractions
{
    public interface IOneSignal
    {
        OneSignalBuilder StartInit(string appId);
        void SetExternalUserId(string externalId);
    }

    public delegate void NotificationReceived(OSNotification notification);

    /// <summary>
    /// Real OneSignal also offers None and InAppAlert; this stub has only Notification.
    /// </summary>
    public enum OSInFocusDisplayOption
    {
        Notification
    }

    /// <summary>Collects the init settings; EndInit hands them to OneSignal.</summary>
    public class OneSignalBuilder
    {
        private readonly Action<OneSignalBuilder> _endInit;

        internal OneSignalBuilder(string appId, Action<OneSignalBuilder> endInit)
        {
            AppId = appId;
            _endInit = endInit;
        }

        internal string AppId { get; }
        internal NotificationReceived Received { get; private set; }
        internal OSInFocusDisplayOption InFocusDisplay { get; private set; }

        public OneSignalBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            Received = handler;
            return this;
        }

        public OneSignalBuilder InFocusDisplaying(OSInFocusDisplayOption option)
        {
            InFocusDisplay = option;
            return this;
        }

        /// <summary>
        /// Real EndInit starts the SDK; here it only hands the settings to StartInit's callback.
        /// </summary>
        public void EndInit() => _endInit(this);
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationPayload
    {
        public string title;
        public string body;
        public Dictionary<string, object> additionalData;
    }
}
