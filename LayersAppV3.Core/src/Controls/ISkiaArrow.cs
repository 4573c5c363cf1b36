/*
 * Supplies an arrow image asynchronously as a Stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Controls
{
    public interface ISkiaArrow
    {
        Task<Stream> GetArrow();
    }
}
