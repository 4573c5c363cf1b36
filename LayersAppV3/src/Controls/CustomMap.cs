/*
 * Extends the Google Maps map with a bindable IsTracking flag, false by default and set false
 * again on construction.
 */
namespace LayersAppV3.Controls
{
    public class CustomMap : Xamarin.Forms.GoogleMaps.Map
    {
        /// <summary>
        /// Binds TwoWay unless a binding says otherwise, so values set on the control flow back to
        /// the bound source.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty IsTrackingProperty = Xamarin.Forms.BindableProperty.Create(propertyName: "IsTracking", returnType: typeof(bool), declaringType: typeof(CustomMap), defaultValue: false, defaultBindingMode: Xamarin.Forms.BindingMode.TwoWay);
        public bool IsTracking
        {
            get { return (bool)GetValue(CustomMap.IsTrackingProperty); }
            set { SetValue(CustomMap.IsTrackingProperty, value); }
        }

        public CustomMap(): base()
        {            
            IsTracking = false;
        }        
    }
}
