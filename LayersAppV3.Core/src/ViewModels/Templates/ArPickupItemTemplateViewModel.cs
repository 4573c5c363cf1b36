/*
 * Exposes an AR pickup item's per-platform object references, object id and animation index as
 * typed views over the template's records.
 */
using LayersDTO.Templating;
using System;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArPickupItemTemplateViewModel : BaseTemplateViewModel
    {
        public string ArObjectiOS { get => GetTemplateValue(TemplateField.ArObjectiOS); set => SetTemplateValue(value, TemplateField.ArObjectiOS); }
        public string ArObjectAndroid { get => GetTemplateValue(TemplateField.ArObjectAndroid); set => SetTemplateValue(value, TemplateField.ArObjectAndroid); }
        public string ArObjectId { get => GetTemplateValue(TemplateField.ArObjectId); set => SetTemplateValue(value, TemplateField.ArObjectId); }
        public int? AnimationIndex
        {
            get 
            {
                // Empty or missing text gives null. Otherwise the text goes to Int32.Parse, which
                // throws on non-numeric text; for example, a stored "3" returns 3.
                var value = GetTemplateValue(TemplateField.TemplateObjectAnimationIndex);
                if (string.IsNullOrEmpty(value))
                    return null;
                else
                    return Int32.Parse(value);
            }
            // Null is stored as null Content, which GetTemplateValue reads as "" and the getter
            // turns back into null.
            set => SetTemplateValue(value.HasValue ? value.ToString() : null, TemplateField.TemplateObjectAnimationIndex);
        }

        /// <summary>
        /// Unlike the other properties, this value is kept only on this object and is not stored in
        /// the template.
        /// </summary>
        public string ImageUrl { get; set; }

        public ArPickupItemTemplateViewModel(BaseTemplate template)
        {
            Template = template;
        }
    }
}
