/*
 * Exposes the template's Text field as a property via the base template accessors.
 */
using LayersDTO.Templating;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class TextTemplateViewModel : BaseTemplateViewModel
    {
        public string Text { get => GetTemplateValue(TemplateField.Text); set => SetTemplateValue(value, TemplateField.Text); }
    }
}
