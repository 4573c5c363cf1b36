/*
 * Wraps a template's Text record for an AR text view, while CloseTextCommand is left for the owner
 * to assign.
 */
using LayersDTO.Templating;
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArTextTemplateViewModel : BaseTemplateViewModel
    {
        public string Text { get => GetTemplateValue(TemplateField.Text); set => SetTemplateValue(value, TemplateField.Text); }

        public ICommand CloseTextCommand { get; set; }

        public ArTextTemplateViewModel(BaseTemplate template)
        {
            Template = template;
        }
    }
}
