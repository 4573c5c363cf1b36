using System;
using LayersDTO.Templating;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class WebviewTemplateViewModel : BaseTemplateViewModel
    {
        public string Text { get => GetTemplateValue(TemplateField.Text); set => SetTemplateValue(value, TemplateField.Text); }

        public string WebUrl
        {
            get
            {
                var url = GetTemplateValue(TemplateField.Url);

                Uri uriResult;
                bool result = Uri.TryCreate(url, UriKind.Absolute, out uriResult)
                    && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);

                return result ? url : "";
            }
            // The setter writes to the Url field, so a value that is set is read back by
            // this getter.
            set => SetTemplateValue(value, TemplateField.Url); 
        }
    }
}
