namespace LayersAppV3.Behaviors
{
    using Xamarin.Forms;

    /// <summary>
    /// Fades an AR overlay in and out. The overlay starts hidden (Opacity 0 in its XAML); while
    /// hidden it lets taps through to the camera view below.
    /// </summary>
    public class FadeArBehavior : Behavior<View>
    {
        View associatedObject;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            this.associatedObject = bindable;

            // Behaviors do not inherit the view's BindingContext, so it is copied over.
            bindable.BindingContextChanged += (sender, e) => BindingContext = associatedObject?.BindingContext;
        }

        protected override void OnDetachingFrom(View bindable)
        {
            this.associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        public bool IsPopupVisible
        {
            get => (bool)GetValue(IsPopupVisibleProperty);
            set => SetValue(IsPopupVisibleProperty, value);
        }

        /// <summary>
        /// Defaults to false (hidden), matching the overlays' starting opacity.
        /// </summary>
        public static readonly BindableProperty IsPopupVisibleProperty =
            BindableProperty.Create(nameof(IsPopupVisible), typeof(bool), typeof(FadeArBehavior), false, propertyChanged: OnIsPopupVisibleChanged);

        private static void OnIsPopupVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = bindable as FadeArBehavior;
            behavior?.AnimatePopup((bool)newValue);
        }

        private void AnimatePopup(bool show)
        {
            var view = this.associatedObject;
            if (view == null)
                return;

            view.InputTransparent = !show;
            _ = view.FadeTo(show ? 1 : 0, length: 300, Easing.SinInOut);
        }
    }
}
