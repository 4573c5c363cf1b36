/*
 * Exposes an AR object's per-platform references, object id and animation index as typed views
 * over the template's records. It also resolves an IArLogic from the application container when
 * constructed.
 */
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic.Interfaces;
using LayersDTO.Templating;
using System;
using Unity;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArTemplateViewModel : BaseTemplateViewModel
    {
        private readonly IArLogic _arLogic;
        public string ArObjectiOS { get => GetTemplateValue(TemplateField.ArObjectiOS); set => SetTemplateValue(value, TemplateField.ArObjectiOS); }
        public string ArObjectAndroid { get => GetTemplateValue(TemplateField.ArObjectAndroid); set => SetTemplateValue(value, TemplateField.ArObjectAndroid); }
        public string ArObjectId { get => GetTemplateValue(TemplateField.ArObjectId); set => SetTemplateValue(value, TemplateField.ArObjectId); }
        public int? AnimationIndex
        {
            get
            {
                // Empty or missing text gives null. Otherwise the text goes to Int32.Parse, which
                // throws on non-numeric text; for example, a stored "2" returns 2.
                var value = GetTemplateValue(TemplateField.TemplateObjectAnimationIndex);
                if (string.IsNullOrEmpty(value))
                    return null;
                else
                    return Int32.Parse(value);
            }
            // Null is stored as null Content, which reads back as null through the empty-string
            // check above.
            set => SetTemplateValue(value.HasValue ? value.ToString() : null, TemplateField.TemplateObjectAnimationIndex);
        }

        /// <summary>
        /// This value is kept only on this object and is not backed by a template record.
        /// </summary>
        public string ImageUrl { get; set; }

        public ArTemplateViewModel(BaseTemplate template)
        {
            // Construction requires CoreInit.Container to be set up with IArLogic registered,
            // because Unity throws when it cannot resolve the type.
            _arLogic = CoreInit.Container.Resolve<IArLogic>();
            Template = template;
        }
    }
}
