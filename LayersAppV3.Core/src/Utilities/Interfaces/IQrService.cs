using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm.Interfaces;

namespace LayersAppV3.Core.Utilities.Interfaces
{
    public interface IQrService
    {
        /// <summary>
        /// Scans a QR code and returns what it stands for, if it is one of the given kinds.
        /// </summary>
        Task<QrResult> ScanQr(IViewModelNavigation navigation, HashSet<QrType> filters, string infoText = null);
    }
}
