/*
 * A layout row whose tap handler passes the row's bound Layer to a command that the parent page
 * can bind.
 */
using System;
using LayersAppV3.Converters;
using LayersDTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayerRowControl : StackLayout
    {
        /// <summary>
        /// The command is bound one-way from the parent and defaults to null, so a row with nothing
        /// bound just ignores taps.
        /// </summary>
        public static readonly BindableProperty PoiCountTappedCommandProperty = BindableProperty.Create( propertyName: "PoiCountTappedCommand", returnType: typeof(Command<Layer>), declaringType: typeof(LayerRowControl), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public Command<Layer> PoiCountTappedCommand
        {
            get { return (Command<Layer>)GetValue(LayerRowControl.PoiCountTappedCommandProperty); }
            set { SetValue(LayerRowControl.PoiCountTappedCommandProperty, value); }
        }
        public LayerRowControl()
        {
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // If the BindingContext is not a Layer, the cast gives null and the command receives
            // null.
            var layer = this.BindingContext as Layer;
            // The null check skips the call when no command is bound.
            PoiCountTappedCommand?.Execute(layer);
        }
    }
}
