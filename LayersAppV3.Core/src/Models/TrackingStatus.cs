/*
 * Three map tracking modes with implicit values 0 to 2, starting at no tracking.
 */
namespace LayersAppV3.Core.Models
{
    public enum TrackingStatus
    {
        NoTracking,
        LocationTracking,
        CompassTracking
    }
}
