namespace LayersAppV3.Services
{
    using LayersAppV3.Controls;
    using LayersAppV3.Core.Controls;
    using LayersAppV3.Core.Mvvm.Interfaces;
    using Xamarin.Forms;

    /// <summary>
    /// Registers the services that the Forms app itself implements, for the core's
    /// DependencyService.Get calls. The phone's own services are registered by the platform.
    /// </summary>
    public static class Infrastructure
    {
        public static void Init()
        {
            DependencyService.Register<ISkiaPoi, SkiaPoiImplementation>();
            DependencyService.Register<ISkiaFinishFlag, SkiaFinishFlagImplementation>();
            DependencyService.Register<IWaypointPin, WaypointImplementation>();
            DependencyService.Register<IMessageVisualizerService, MessageVisualizerService>();
        }
    }
}
