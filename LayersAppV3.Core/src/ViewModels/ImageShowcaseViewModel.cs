/*
 * Holds the image string of an image showcase template so that a view can bind to it.
 */
using LayersAppV3.Core.ViewModels.Templates;

namespace LayersAppV3.Core.ViewModels
{
    public class ImageShowCaseViewModel : BaseTemplateViewModel
    {
        private string image;

        public string Image
        {
            get => image;
            set => SetPropertyValue(ref image, value);
        }
    }
}
