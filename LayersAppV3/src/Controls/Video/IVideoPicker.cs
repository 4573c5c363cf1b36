/*
 * Declares one asynchronous operation that yields a chosen video file as a string.
 */
using System.Threading.Tasks;

namespace LayersAppV3.Controls.Video
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
