/*
 * Command contracts that add awaitable execution, one taking an object and a generic one taking a
 * typed parameter.
 */
using System.Threading.Tasks;

namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IAsyncDelegateCommand<T> : IAsyncDelegateCommand
    {
        Task ExecuteAsync(T parameter);
    }

    public interface IAsyncDelegateCommand : IDelegateCommand
    {
        /// <summary>
        /// With no argument this overload is chosen, passing null.
        /// </summary>
        Task ExecuteAsync(object parameter = null);
    }
}
