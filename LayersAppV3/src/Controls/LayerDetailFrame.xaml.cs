/*
 * Shows a layer's location count, distance and duration inside a PancakeView frame. Each value is
 * a bindable property whose change callback formats the new value into its own text element from
 * the XAML. All three properties default to OneTime binding mode.
 */
using System;
using LayersAppV3.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    public partial class LayerDetailFrame : Xamarin.Forms.PancakeView.PancakeView
    {
        public static readonly BindableProperty LocationsProperty =
            BindableProperty.Create("Locations", typeof(int), typeof(LayerDetailFrame), 0, BindingMode.OneTime, propertyChanged: OnLocationsChanged);

        public int Locations
        {
            get => (int)GetValue(LocationsProperty);
            set => SetValue(LocationsProperty, value);
        }

        private static void OnLocationsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layerDetailFrame = bindable as LayerDetailFrame;
            var value = (int)newValue;
            layerDetailFrame.LocationsText.Text = value.ToString();
        }

        public static readonly BindableProperty DistanceProperty =
            BindableProperty.Create("Distance", typeof(int), typeof(LayerDetailFrame), 0, BindingMode.OneTime, propertyChanged: OnDistanceChanged);

        public int Distance
        {
            get => (int)GetValue(DistanceProperty);
            set => SetValue(DistanceProperty, value);
        }

        private static void OnDistanceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layerDetailFrame = bindable as LayerDetailFrame;
            var value = (int)newValue;

            var amount = value.ToString();
            var unit = "m";

            // Values of 1000 and above switch to kilometres rounded to two decimal places. For
            // example, 12340 shows as "12.34 km", while 999 stays "999 m". Trailing zeros are
            // dropped, so 1500 shows as "1.5 km", and the decimal separator follows the current
            // culture.
            if (value >= 1000)
            {
                amount = Math.Round(value / 1000.0, 2).ToString();
                unit = "km";
            }

            layerDetailFrame.DistanceText.Text = amount + " " + unit;
        }

        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create("Duration", typeof(long), typeof(LayerDetailFrame), 0L, BindingMode.OneTime, propertyChanged: OnDurationChanged);

        public long Duration
        {
            get => (long)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        private static void OnDurationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layerDetailFrame = bindable as LayerDetailFrame;
            var value = (long)newValue;

            // The value is read as milliseconds and printed as days:hours:minutes, with seconds
            // dropped. For example, 90061000 ms is 1 day, 1 hour, 1 minute and 1 second, and it
            // shows as "1:01:01".
            TimeSpan t = TimeSpan.FromMilliseconds(value);
            var duration = t.ToString(@"d\:hh\:mm");

            layerDetailFrame.DurationText.Text = duration;
        }

        public LayerDetailFrame() => InitializeComponent();
    }
}
