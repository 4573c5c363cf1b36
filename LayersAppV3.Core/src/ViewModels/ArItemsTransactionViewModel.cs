using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// An AR item controller: gives (positive amount) or takes (negative amount) a number of one
    /// AR item. The name and images come from the AR object, set by whoever runs it.
    /// </summary>
    public class ArItemsTransactionViewModel : BaseTemplateViewModel
    {
        public string ArObjectId { get => GetTemplateValue(TemplateField.ArObjectId); set => SetTemplateValue(value, TemplateField.ArObjectId); }

        /// <summary>
        /// Stored in the RequiredPickupItemQuantity record; a missing record reads as 0.
        /// </summary>
        public int ItemsAmount { get => GetTemplateValueInt(TemplateField.RequiredPickupItemQuantity); set => SetTemplateValue(value.ToString(), TemplateField.RequiredPickupItemQuantity); }

        public string ObjectName { get; set; }
        public string OnlineImageUrl { get; set; }
        public string OfflineImageUrl { get; set; }

        public ArItemsTransactionViewModel(BaseTemplate template)
        {
            Template = template;
        }
    }
}
