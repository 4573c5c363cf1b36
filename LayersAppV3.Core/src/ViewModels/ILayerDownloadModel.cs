using System.Threading.Tasks;
using LayersDTO;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Stores a layer with its media on the device for offline use, reporting progress.
    /// </summary>
    public interface ILayerDownloadModel
    {
        float DownloadProgress { get; set; }

        string DownloadActivity { get; set; }

        Task<Layer> DownloadLayer(Layer layer);

        Task DeleteLayer(Layer layer);
    }
}
