using LayersDTO;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// The map pin of a POI: one image per category, drawn larger while the pin is selected.
    /// </summary>
    public class PoiViewViewModel : BaseViewModel
    {
        public double HeightIcon { get; }
        public double WidthIcon { get; }
        public string ImageName { get; }

        public PoiViewViewModel(PoiAndLayerCategory category, bool selected)
        {
            HeightIcon = selected ? 60 : 40;
            WidthIcon = selected ? 50 : 34;
            ImageName = $"pin_{(int)category}{(selected ? "_selected" : "")}.png";
        }
    }
}
