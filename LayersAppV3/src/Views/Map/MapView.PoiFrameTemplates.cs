/*
 * Builds the DataTemplates MapView uses for POI frames on the map, which differ only in the
 * underline value given to PoiFrame.
 */
using LayersAppV3.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views.Map {
  public partial class MapView : ContentView {
    DataTemplate CreateLeftUnderlinedPoiTemplate() {
      return CreatePoiFrameTemplate("Left");
    }

    DataTemplate CreatePlainPoiTemplate() {
      return CreatePoiFrameTemplate("None");
    }

    DataTemplate CreatePoiFrameTemplate(string underLine) {
      // The factory runs for each item, so every item gets its own PoiFrame with navigation turned
      // off.
      return new DataTemplate(() => {
        var poiFrame = new PoiFrame();
        poiFrame.SetValue(PoiFrame.NavigateEnabledProperty, false);
        // With source: this, the command and width resolve against the MapView's own
        // BindingContext, while the Poi binding "." takes the item itself.
        poiFrame.SetBinding(PoiFrame.OpenPoiCommandProperty, new Binding("BindingContext.MapControlModel.OpenPagesCommand", source: this));
        poiFrame.SetBinding(PoiFrame.PoiProperty, new Binding("."));
        poiFrame.SetValue(PoiFrame.UnderLineProperty, underLine);
        poiFrame.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.MapControlModel.WidthOfCell", source: this));
        return poiFrame;
      });
    }
  }
}
