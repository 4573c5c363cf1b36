/*
 * Contract to await a QR result during navigation, optionally allowing manual input and showing
 * info text.
 */
using LayersAppV3.Core.Mvvm.Interfaces;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Utilities.Interfaces
{
    public interface IQrScanner
    {
        Task<object> AwaitQrResultAsync(IViewModelNavigation navigation, bool enableManualInput, string infoText);
    }
}
