using LayersAppV3.Core.Mvvm.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.Mvvm.Services
{
    /// <summary>
    /// IDependencyService over Xamarin.Forms' DependencyService.
    /// </summary>
    public class DependencyServiceWrapper : IDependencyService
    {
        public void Register<T>() where T : class, new() => DependencyService.Register<T>();

        public void Register<T, TImpl>() where T : class where TImpl : class, T, new() => DependencyService.Register<T, TImpl>();

        /// <summary>
        /// DependencyService.RegisterSingleton wants a class type, which this signature does not
        /// promise, so it is called for T by reflection.
        /// </summary>
        public void Register<T>(T impl) =>
            typeof(DependencyService).GetMethod(nameof(DependencyService.RegisterSingleton))
                .MakeGenericMethod(typeof(T)).Invoke(null, new object[] { impl });

        public T Get<T>() where T : class => DependencyService.Get<T>();
    }
}
