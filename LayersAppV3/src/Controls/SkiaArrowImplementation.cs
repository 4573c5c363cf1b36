/*
 * Produces the arrow PNG stream by creating a SkiaArrow at Size 60 and awaiting its drawing with
 * no cancellation token.
 */
using System.IO;
using System.Threading.Tasks;
using LayersAppV3.Core.Controls;

namespace LayersAppV3.Controls
{
    public class SkiaArrowImplementation: ISkiaArrow
    {
        public async Task<Stream> GetArrow()
        {
            var skiaArrow = new SkiaArrow
            {
                Size = 60
            };

            return await skiaArrow.GetStreamAsync();
        } 
    }
}
