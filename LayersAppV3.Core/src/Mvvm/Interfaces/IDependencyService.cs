/*
 * Registry contract: register by type, by interface and implementation, or by instance, then
 * resolve with Get.
 */
namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IDependencyService
    {
        void Register<T>() where T : class, new();
        void Register<T, TImpl>() where T : class where TImpl : class, T, new();
        void Register<T>(T impl);
        T Get<T>() where T : class;
    }
}
