/*
 * Contract to start and stop location updates, raise an event on updates, and run an iOS check.
 */
using System;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface ILocationManager
    {
        event EventHandler OnLocationAlwaysUpdated;
        void StartLocationUpdates();
        void StopLocationUpdates();
        void CheckLocationAlwaysIOS();
    }
}
