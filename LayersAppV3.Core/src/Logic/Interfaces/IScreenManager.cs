/*
 * Contract to switch the screen orientation mode, with an event that carries the new orientation
 * value.
 */
using System;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IScreenManager
    {
        event Action<AppScreenOrientation> ScreenOrientationUpdated;
        void ToSensorOrientation(AppScreenOrientation orientation);
    }

    public enum AppScreenOrientation
    {
        FullSensor,
        Portait,
        /// <summary>
        /// Portrait shares the value of Portait, so the two compare equal and a switch cannot list
        /// both.
        /// </summary>
        Portrait = Portait,
        SensorLandscape,
    }
}
