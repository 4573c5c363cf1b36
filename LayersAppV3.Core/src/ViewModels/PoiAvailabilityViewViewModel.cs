using LayersDTO;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// The map pin of a POI with live availability: the category image with a round badge on its
    /// top-left corner whose colour shows the traffic (0 available, 1 busy, 2 full).
    /// </summary>
    public class PoiAvailabilityViewViewModel : BaseViewModel
    {
        public double HeightIcon { get; }
        public double WidthIcon { get; }
        public double IconSize { get; }
        public float CornerRadius { get; }
        public double TotalHeight { get; }
        public double TotalWidth { get; }
        public string ImageName { get; }
        public int Traffic { get; }

        public PoiAvailabilityViewViewModel(PoiAndLayerCategory category, TrafficStatus traffic, bool selected)
        {
            HeightIcon = selected ? 60 : 40;
            WidthIcon = selected ? 50 : 34;
            IconSize = selected ? 18 : 12;
            CornerRadius = (float)IconSize / 2;
            // The image and the badge both keep a margin of 2 on every side.
            TotalHeight = HeightIcon + 4;
            TotalWidth = WidthIcon + 4;
            ImageName = $"pin_{(int)category}{(selected ? "_selected" : "")}.png";
            Traffic = (int)traffic;
        }
    }
}
