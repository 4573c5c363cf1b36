/*
 * Shows a template's text and one image, filling Image on first appearance from local storage for
 * an offline layer or from the stored POI image URL otherwise.
 */
using System.Threading.Tasks;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersDTO.Templating;
using SelneNor.Core.Mvvm.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ImageTemplateViewModel : BaseTemplateViewModel
    {

        public ImageTemplateViewModel() : base()
        {
        }

        public string Text
        {
            get => GetTemplateValue(TemplateField.Text);
            set => SetTemplateValue(value, TemplateField.Text);
        }

        private string _image;

        /// <summary>
        /// The actual image to show. This might be the imagename if camera image is shown
        /// </summary>
        public string Image
        {
            get => _image;
            set => this.SetPropertyValue(ref _image, value);
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // The base OnAppearing runs first. The image is looked up only while Image is null, so
            // later appearances keep the first result.
            var img = Image ?? (Image = await GetImageAsync());
        }

        private async Task<string> GetImageAsync()
        {
            var isOffline = await Template.Layer.IsOffline();
            if (isOffline)
            {
                // Offline, the URL is converted and loaded for the layer's id through the platform
                // ISaveAndLoad service.
                return DependencyService.Get<ISaveAndLoad>().LoadFile(GetTemplateValue(TemplateField.PoiImage).ConvertUrl(), Template?.Layer?.Id);
            }
            return GetTemplateValue(TemplateField.PoiImage);
        }
    }
}
