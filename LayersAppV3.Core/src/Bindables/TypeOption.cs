/*
 * Plain data for one selectable quick-layer type option: text, image, tap command and
 * QuickLayerType, with a white background unless set. It does not derive from BindableBase.
 */
using System.Windows.Input;
using LayersDTO;

using Xamarin.Forms;

namespace LayersAppV3.Core.Bindables
{
    public class TypeOption
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public ICommand TappedCommand { get; set; }
        public QuickLayerType Type { get; set; }
        public Color BackgroundColor { get; set; } = Color.White;
    }
}
