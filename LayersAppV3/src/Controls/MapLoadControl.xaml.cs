/*
 * Grid overlay that fades itself out after its bindable Loading flag becomes false, while a true
 * value triggers nothing. The property callback passes the new value to ApplyLoading, which starts
 * a background task that switches to the main thread, waits, then animates opacity to zero.
 * Exceptions raised in the callback are reported to App Center Crashes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;


namespace LayersAppV3.Controls
{
    public partial class MapLoadControl : Grid
    {
        public static readonly BindableProperty LoadingProperty =
            BindableProperty.Create("Loading", typeof(bool), typeof(MapLoadControl), false,
                BindingMode.OneWay,
                propertyChanged: OnLoadingChanged);

        public bool Loading
        {
            get => (bool)GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        private static void OnLoadingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                MapLoadControl control = (MapLoadControl) bindable;
                bool loading = (bool) newValue;

                control.ApplyLoading(loading);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void ApplyLoading(bool value)
        {
            if (!value)
            {
                // Fire-and-forget, so the property callback returns at once and the fade runs
                // later, unawaited.
                Task.Run(async () => await OnFinished());
            }
        }

        private async Task OnFinished()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // A 250 ms pause plus the 400 ms fade means the control is fully transparent about
                // 650 ms after Loading turns false.
                await Task.Delay(250);
                await this.FadeTo(0, 400, Easing.SinIn);
            });
        }


        public MapLoadControl()
        {
            InitializeComponent();
        }
    }
}
