/*
 * Renders a finish-flag marker into an image stream. A colour is worked out first, then passed to
 * a SkiaFinishFlag with white print and size 60, and that control's rendered stream is awaited and
 * returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace LayersAppV3.Controls
{
    public class SkiaFinishFlagImplementation : Core.Controls.ISkiaFinishFlag
    {
        public async Task<Stream> GetFlag(string colorHex)
        {
            Color color;
            // A null hex falls back to the application's PrimaryColor resource, cast to Color; any
            // non-null string is parsed with Color.FromHex.
            if (colorHex == null)
            {
                color = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryColor"];
            }
            else
            {
                color = Color.FromHex(colorHex);
            }


            var flag = new SkiaFinishFlag()
            {
                FlagColor = color,
                FlagPrintColor = Color.White,
                Size = 60
            };

            return await flag.GetStreamAsync();

           
        }

    }
}
