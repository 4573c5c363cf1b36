/*
 * Wraps a coins template: CoinsAmount is stored in the COINS field as text and parsed back through
 * GetTemplateValueInt, while SceneId lives only on this object.
 */
using System;
using LayersDTO.Templating;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArCoinsTransactionViewModel : BaseTemplateViewModel
    {
        public int CoinsAmount
        {
            get => GetTemplateValueInt(TemplateField.COINS);
            set => SetTemplateValue(value.ToString(), TemplateField.COINS);
        }
        public Guid? SceneId { get; set; }

        public ArCoinsTransactionViewModel(BaseTemplate template)
        {
            Template = template;
        }
    }
}
