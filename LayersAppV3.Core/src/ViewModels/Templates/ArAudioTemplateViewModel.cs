/*
 * Wraps an audio template and maps AudioUrl onto its URL field, so reads and writes go straight to
 * the template.
 */
using Xamarin.Forms;
using System.Web;
using LayersDTO.Templating;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArAudioTemplateViewModel : BaseTemplateViewModel
    {
        public string AudioUrl
        {
            get => GetTemplateValue(TemplateField.URL); 
            set => SetTemplateValue(value, TemplateField.URL);
        }

        public ArAudioTemplateViewModel(BaseTemplate template)
        {
            Template = template;
        }
    }
}
