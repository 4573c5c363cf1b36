/*
 * Registers two bindable ICommand properties on this Grid-based row control, each starting as null
 * with two-way binding and passing every change to its own static change callback.
 */
namespace LayersAppV3.Controls
{
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Carousel item.
    /// </summary>
    public partial class LayerRowOnMap : Grid
    {
        #region CarouselLayer
        /// <summary>
        /// TwoWay binding lets a command assigned on the control also flow back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty OpenLayerDetailCommandProperty =
            BindableProperty.Create(
                nameof(OpenLayerDetailCommand),
                typeof(ICommand),
                typeof(LayerRowOnMap),
                null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OpenLayerDetailCommandChanged);

        /// <summary>
        /// Set up like the detail command, but changes go to OnOpenLayerCommandChanged.
        /// </summary>
        public static readonly BindableProperty OpenLayerCommandProperty =
            BindableProperty.Create(
                nameof(OpenLayerCommand),
                typeof(ICommand),
                typeof(LayerRowOnMap),
                null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnOpenLayerCommandChanged);
        #endregion
    }
}
