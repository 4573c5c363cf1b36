/*
 * Represents one selectable category tile: display data that is set once, a Selected flag that a
 * command toggles, and the category and layer type the tile stands for.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Mvvm;
using LayersDTO;
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Core.Bindables
{
    public class CategoryBindable : BindableBase
    {
        private bool selected;
        private int? facet;

        /// <summary>
        /// Title, the icon values, Row and Column are plain auto-properties that bypass
        /// SetPropertyValue, so they should be filled before the tile is bound.
        /// </summary>
        public string Title { get; set; }
        public string IconGlyph { get; set; }
        public string IconColor { get; set; }

        public bool Selected { get => selected; set => SetPropertyValue(ref selected, value); }

        public ICommand PressedCommand { get; set; }

        public CategoryBindable()
        {
            PressedCommand = new Command(Pressed);
        }

        /// <summary>
        /// Fires a light haptic pulse through the platform's IHapticFeedBack service before
        /// flipping Selected, so each press toggles the state.
        /// </summary>
        void Pressed()
        {
            DependencyService.Get<Helpers.IHapticFeedBack>().VibrateLight();
            Selected = !Selected;
        }

        public int Row { get; set; }
        public int Column { get; set; }

        public PoiAndLayerCategory PoiAndLayerCategory { get; set; }
        public LayerType LayerType { get; set; }

        public int? Facet { get => facet; set => SetPropertyValue(ref facet, value); }
    }
}
