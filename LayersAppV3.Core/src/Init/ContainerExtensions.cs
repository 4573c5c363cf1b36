/*
 * Resolves a type from the Unity container on a thread-pool thread, so construction work runs off
 * the calling thread.
 */
using System.Threading.Tasks;
using Unity;

namespace LayersAppV3.Core.Init
{
    public static class ContainerExtensions
    {
        public static async Task<T> ResolveAsync<T>(this IUnityContainer container)
        {
            return await Task.Run(() => (T)container.Resolve(typeof(T)));
        }
    }
}
