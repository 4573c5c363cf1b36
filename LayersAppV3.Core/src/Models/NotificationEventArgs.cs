/*
 * Event data for a notification: title, message and the id of a POI to open.
 */
using System;

namespace LayersAppV3.Core.Models
{
    public class NotificationEventArgs : EventArgs
    {
        public String Title { get; set; }
        public String Message { get; set; }
        public string PoiIdToOpen { get; set; }

    }
}
