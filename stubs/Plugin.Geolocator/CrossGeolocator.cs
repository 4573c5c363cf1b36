// Stand-in for the Plugin.Geolocator package (not served here): CrossGeolocator.Current answers
// the position the phone stand-in last gave through SetPosition; before that it has no fix.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        private static readonly GeolocatorImplementation _current = new GeolocatorImplementation();

        public static IGeolocator Current => _current;

        /// <summary>
        /// Gives the device a new fix (accuracy in metres). While listening, PositionChanged is
        /// raised on the calling thread once the fix is at least the distance filter away from the
        /// last one raised.
        /// </summary>
        public static void SetPosition(double latitude, double longitude, double accuracy = 10) =>
            _current.SetPosition(latitude, longitude, accuracy);
    }

    internal class GeolocatorImplementation : IGeolocator
    {
        private readonly object _lock = new object();
        private Position _last;
        private Position _lastRaised;
        private double _distanceFilter;
        private TaskCompletionSource<Position> _nextFix = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);

        public double DesiredAccuracy { get; set; } = 100;
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;
        public bool IsListening { get; private set; }

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>Null while the device has had no fix.</summary>
        public Task<Position> GetLastKnownLocationAsync()
        {
            lock (_lock)
                return Task.FromResult(_last);
        }

        /// <summary>
        /// The current fix, or else the next one the phone gives; with none before the timeout
        /// it throws GeolocationException.
        /// </summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            Task<Position> next;
            lock (_lock)
            {
                if (_last != null)
                    return _last;
                next = _nextFix.Task;
            }

            var wait = Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, token ?? CancellationToken.None);
            if (await Task.WhenAny(next, wait) != next)
            {
                token?.ThrowIfCancellationRequested();
                throw new GeolocationException("No position fix within " + timeout);
            }
            return await next;
        }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double distanceFilter, bool includeHeading = false)
        {
            lock (_lock)
            {
                _distanceFilter = distanceFilter;
                _lastRaised = null;
                IsListening = true;
            }
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            lock (_lock)
                IsListening = false;
            return Task.FromResult(true);
        }

        internal void SetPosition(double latitude, double longitude, double accuracy)
        {
            Position position;
            TaskCompletionSource<Position> waiting;
            bool raise;
            lock (_lock)
            {
                position = new Position(latitude, longitude)
                {
                    Accuracy = accuracy,
                    Heading = _last == null ? 0 : _last.Heading
                };
                // The heading is the direction travelled since the previous fix.
                if (_last != null && (_last.Latitude != latitude || _last.Longitude != longitude))
                    position.Heading = Bearing(_last, position);

                _last = position;
                waiting = _nextFix;
                _nextFix = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);

                raise = IsListening && (_lastRaised == null ||
                    GeolocatorUtils.CalculateDistance(_lastRaised, position, GeolocatorUtils.DistanceUnits.Kilometers) * 1000 >= _distanceFilter);
                if (raise)
                    _lastRaised = position;
            }

            waiting.TrySetResult(position);
            if (raise)
                PositionChanged?.Invoke(this, new PositionEventArgs(position));
        }

        private static double Bearing(Position from, Position to)
        {
            double lat1 = GeolocatorUtils.ToRadians(from.Latitude);
            double lat2 = GeolocatorUtils.ToRadians(to.Latitude);
            double dLon = GeolocatorUtils.ToRadians(to.Longitude - from.Longitude);
            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            return (Math.Atan2(y, x) * 180.0 / Math.PI + 360.0) % 360.0;
        }
    }
}
