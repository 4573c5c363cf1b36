namespace LayersAppV3.Behaviors
{
    using Xamarin.Forms;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Shows a view by sliding it up into place while it fades in, and hides it by sliding it down
    /// by its own height while it fades out; a hidden view is invisible and lets taps through.
    /// </summary>
    public class FadeUpBehavior : Behavior<View>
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
        /// Defaults to false (hidden), as the views using it start hidden.
        /// </summary>
        public static readonly BindableProperty IsPopupVisibleProperty =
            BindableProperty.Create(nameof(IsPopupVisible), typeof(bool), typeof(FadeUpBehavior), false, propertyChanged: OnIsPopupVisibleChanged);

        private static void OnIsPopupVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = bindable as FadeUpBehavior;
            behavior?.AnimatePopup((bool)newValue);
        }

        private async void AnimatePopup(bool show)
        {
            var view = this.associatedObject;
            if (view == null)
                return;

            var tasks = new List<Task>();
            if (show)
            {
                view.IsVisible = true;
                view.InputTransparent = false;
                tasks.Add(view.TranslateTo(0, 0, length: 300, Easing.SinInOut));
                tasks.Add(view.FadeTo(1, length: 300, Easing.SinInOut));
                await Task.WhenAll(tasks);
            }
            else
            {
                view.InputTransparent = true;
                tasks.Add(view.TranslateTo(0, view.Height, length: 300, Easing.SinInOut));
                tasks.Add(view.FadeTo(0, length: 300, Easing.SinInOut));
                await Task.WhenAll(tasks);

                // Shown again in the meantime: stay visible.
                if (!IsPopupVisible)
                    view.IsVisible = false;
            }
        }
    }
}
