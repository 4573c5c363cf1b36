/*
 * Declares two bindable properties on the map view and builds three DataTemplates for POI cells: a
 * blank label, a POI frame that can navigate, and one that cannot. Both POI templates bind the
 * item itself as the POI. They take commands and cell width from MapControlModel on rootView's
 * BindingContext.
 */
using Xamarin.Forms;
using LayersAppV3.Controls;

namespace LayersAppV3.Views.Map
{
    public partial class MapView
    {
        private static readonly int _maxZoomLevel = 20;
        private static readonly int _backToZoomLevel = 17;

        public static readonly BindableProperty WidthOfPageProperty =
        BindableProperty.Create("WidthOfPage", typeof(double), typeof(MapView), (double)0);

        /// <summary>
        /// Setting the index runs OnCollectionViewIndexPoiChanged; it defaults to 0.
        /// </summary>
        public static readonly BindableProperty CollectionViewIndexPoiProperty =
        BindableProperty.Create("CollectionViewIndexPoi", typeof(int), typeof(MapView), (int)0, propertyChanged: OnCollectionViewIndexPoiChanged);

        private DataTemplate CreateEmptyTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label();
                // An empty string makes a cell that shows nothing but still has a view.
                label.SetValue(Label.TextProperty, "");
                return label;
            });
        }

        private DataTemplate CreateNavigablePoiTemplate()
        {
            return new DataTemplate(() =>
            {
                var poiFrame = new PoiFrame();

                // The cell's own BindingContext is the POI item, so page-level commands must be
                // reached through rootView instead.
                poiFrame.SetBinding(PoiFrame.NavigateCommandProperty,
                    new Binding("BindingContext.MapControlModel.GoogleMapsToPoiCommand", source: rootView));
                poiFrame.SetValue(PoiFrame.NavigateEnabledProperty, true);
                // Binding "." passes the whole item to the frame as its POI.
                poiFrame.SetBinding(PoiFrame.PoiProperty, new Binding("."));
                poiFrame.SetBinding(PoiFrame.OpenPoiCommandProperty,
                    new Binding("BindingContext.MapControlModel.OpenPagesCommand", source: rootView));
                // "Right" pairs with navigation enabled, where the plain template uses "Full".
                poiFrame.SetValue(PoiFrame.UnderLineProperty, "Right");
                poiFrame.SetBinding(VisualElement.WidthRequestProperty,
                    new Binding("BindingContext.MapControlModel.WidthOfCell", source: rootView));

                return poiFrame;
            });
        }

        private DataTemplate CreatePoiTemplate()
        {
            return new DataTemplate(() =>
            {
                var poiFrame = new PoiFrame();

                // Navigation is off here and no navigate command is bound, so only opening the POI
                // is offered.
                poiFrame.SetValue(PoiFrame.NavigateEnabledProperty, false);
                poiFrame.SetBinding(PoiFrame.OpenPoiCommandProperty,
                    new Binding("BindingContext.MapControlModel.OpenPagesCommand", source: rootView));
                poiFrame.SetBinding(PoiFrame.PoiProperty, new Binding("."));
                poiFrame.SetValue(PoiFrame.UnderLineProperty, "Full");
                poiFrame.SetBinding(VisualElement.WidthRequestProperty,
                    new Binding("BindingContext.MapControlModel.WidthOfCell", source: rootView));

                return poiFrame;
            });
        }
    }
}
