/*
 * Contract for local notifications. Initialize sets it up, ScheduleNotification returns an int for
 * each scheduled notification, and two events signal receipt and dismissal.
 */
using LayersAppV3.Core.Bindables;
using System;

namespace LayersAppV3.Core.Logic
{
    public interface INotificationService
    {
        event EventHandler NotificationReceived;
        event EventHandler NotificationDismissed;

        void Initialize();

        int ScheduleNotification(string title, string message, PoiBindable poiToOpen);
        void ReceiveNotification(string poiIdToOpen);
        void DismissedNotification();
    }
}
