using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;

namespace LayersAppV3.TemplateSelectors
{
    /// <summary>
    /// A tag is shown as a chip; the placeholder without text (the entry that adds tags) as the "+"
    /// button.
    /// </summary>
    public class TagChipTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Chip { get; set; }

        public DataTemplate PlusButton { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            => item is TagBindable tag && tag.Text != null ? Chip : PlusButton;
    }
}
