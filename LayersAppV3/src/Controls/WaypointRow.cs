using System;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaypointRow : ContentView
    {
        public static readonly BindableProperty DeleteCommandProperty =
            BindableProperty.Create("DeleteCommand", typeof(IAsyncDelegateCommand<RouteNodePoiBindable>), typeof(WaypointRow), null, propertyChanged: OnDeleteCommandChanged);

        public WaypointRow()
        {
            InitializeComponent();
            // The row's BindingContext is its waypoint (a RouteNodePoiBindable), so
            // RouteNodePoi, DistanceString and the button's CommandParameter resolve against it
            // and the delete command receives that waypoint.
        }

        public IAsyncDelegateCommand<RouteNodePoiBindable> DeleteCommand
        {
            get => (IAsyncDelegateCommand<RouteNodePoiBindable>)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        static void OnDeleteCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var c = (WaypointRow)bindable;
                var command = (IAsyncDelegateCommand<RouteNodePoiBindable>)newValue;
                // The command is pushed onto the button here because the button's context is the
                // waypoint, which does not carry the page's command.
                c.deleteButton.Command = command;
            }
            catch (Exception e)
            {
                // A wrong command type fails the cast; it is logged rather than rethrown from the
                // property setter.
                Crashes.TrackError(e);
                Console.WriteLine(e);
            }
        }
    }
}
