// Stand-in for the Xamarin.Forms.GoogleMaps.Bindings package (not served here): requests a view model makes of the
// map it is bound to (through MoveToRegionBehavior / AnimateCameraBehavior). With no map bound, a request does nothing.
using System;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class MoveToRegionRequest
    {
        internal event Action<MapSpan, bool> MoveToRegionRequested;

        public void MoveToRegion(MapSpan mapSpan, bool animate = true) => MoveToRegionRequested?.Invoke(mapSpan, animate);
    }

    public sealed class AnimateCameraRequest
    {
        internal Func<CameraUpdate, TimeSpan, Task> AnimateCameraRequested;

        public Task AnimateCamera(CameraUpdate cameraUpdate, TimeSpan duration) =>
            AnimateCameraRequested?.Invoke(cameraUpdate, duration) ?? Task.CompletedTask;
    }
}
