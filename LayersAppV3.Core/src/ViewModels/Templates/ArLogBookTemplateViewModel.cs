/*
 * Wraps a logbook template whose Text maps to the LOGBOOK field; NewItem and UpdateTimeStamp are
 * plain properties kept on this object, not in the template.
 */
using System;
using LayersDTO.Templating;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArLogBookTemplateViewModel : BaseTemplateViewModel
    {
        public ArLogBookTemplateViewModel(BaseTemplate template)
        {
            Template = template;
        }

        public string Text
        {
            get => GetTemplateValue(TemplateField.LOGBOOK);
            set => SetTemplateValue(value, TemplateField.LOGBOOK);
        }

        public bool NewItem { get; set; }
        public DateTime UpdateTimeStamp { get; set; }
    }
}
