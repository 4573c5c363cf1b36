// Stand-in for Xamarin.Essentials (its served build only throws): this machine has no compass, so
// starting or stopping it throws FeatureNotSupportedException, as on a device without one.
using System;

namespace Xamarin.Essentials
{
    public enum SensorSpeed
    {
        UI
    }

    public static class Compass
    {
        public static event EventHandler<CompassChangedEventArgs> ReadingChanged;

        public static void Start(SensorSpeed sensorSpeed, bool applyLowPassFilter) =>
            throw new FeatureNotSupportedException("This device has no compass.");

        public static void Stop() =>
            throw new FeatureNotSupportedException("This device has no compass.");
    }

    public class CompassChangedEventArgs : EventArgs
    {
        public CompassChangedEventArgs(CompassData reading)
        {
            Reading = reading;
        }

        public CompassData Reading { get; }
    }

    public readonly struct CompassData
    {
        public CompassData(double headingMagneticNorth)
        {
            HeadingMagneticNorth = headingMagneticNorth;
        }

        public double HeadingMagneticNorth { get; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }
}
