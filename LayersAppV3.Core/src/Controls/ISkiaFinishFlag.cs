/*
 * Produces a finish-flag image stream for a given color string.
 */
using System.IO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Controls
{
    public interface ISkiaFinishFlag
    {
        Task<Stream> GetFlag(string color);
    }
}
