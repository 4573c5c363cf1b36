/*
 * Exposes two bindable command properties on a Xamarin.Forms grid row and forwards each to two
 * child controls declared in XAML. The static change handlers cast the bindable to this row and
 * the new value to ICommand, then pass it to an apply method. Any exception on that path, such as
 * a failed cast, is reported to App Center rather than thrown.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayerRowOnMap : Grid
    {

        public ICommand OpenLayerDetailCommand
        {
            get => (ICommand)GetValue(OpenLayerDetailCommandProperty);
            set => SetValue(OpenLayerDetailCommandProperty, value);
        }
        public ICommand OpenLayerCommand
        {
            get => (ICommand)GetValue(OpenLayerCommandProperty);
            set => SetValue(OpenLayerCommandProperty, value);
        }

        private static void OpenLayerDetailCommandChanged(
          BindableObject bindable, object oldValue, object newValue)
        {

            try
            {

                var row = (LayerRowOnMap)bindable;
                var newCommand = (ICommand)newValue;
                row.ApplyOpenLayerDetailCommand(newCommand);

            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }


        }

        void ApplyOpenLayerDetailCommand(ICommand value)
        {
            // The info button and the carousel item share one detail command, so either control
            // runs it.
            InfoButtonAction.Command = value;
            CarouselItemAction.Command = value;
        }
        private static void OnOpenLayerCommandChanged(
          BindableObject bindable, object oldValue, object newValue)
        {
            try{
            var row = (LayerRowOnMap)bindable;
            var newCommand = (ICommand)newValue;
            row.ApplyOpenLayerCommand(newCommand);

            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void ApplyOpenLayerCommand(ICommand value)
        {
            
            // The POI count box and the use-layer button both run the open-layer command.
            PoiCountBoxAction.Command = value;
            UseLayerButtonAction.Command = value;
            
        }

 

        public LayerRowOnMap()
        {
            // This creates the named child controls that the apply methods assign commands to.
            InitializeComponent();
        }
    }
}
