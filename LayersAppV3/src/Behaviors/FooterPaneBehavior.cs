/*
 * Shows or hides its attached view with a 300 ms slide and fade whenever the bindable
 * IsPopupVisible value changes. Like the fade-up behavior, it mirrors the view's BindingContext
 * onto itself so IsPopupVisible can bind to the same data. Unlike that behavior, this one also
 * toggles IsVisible. Showing makes the view visible before animating. Hiding slides the view down
 * and collapses it only after the animation finishes.
 */
namespace LayersAppV3.Behaviors
{
    using Xamarin.Forms;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class FooterPaneBehavior : Behavior<View>
    {
        View associatedObject;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            this.associatedObject = bindable;

            bindable.BindingContextChanged += (sender, e) => BindingContext = associatedObject.BindingContext;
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

        public static readonly BindableProperty IsPopupVisibleProperty =
            BindableProperty.Create(nameof(IsPopupVisible), typeof(bool), typeof(FooterPaneBehavior), true, BindingMode.TwoWay, propertyChanged: OnIsPopupVisibleChanged);

        private static void OnIsPopupVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = bindable as FooterPaneBehavior;
            behavior?.AnimatePopup((bool)newValue);
        }

        private async void AnimatePopup(bool showFooter)
        {
            if (showFooter)
            {
                // Visibility is set before animating; otherwise the slide and fade would run on a
                // view that is not shown.
                this.associatedObject.IsVisible = true;

                var tasks = new List<Task>();
                tasks.Add(this.associatedObject.TranslateTo(0, 0, length: 300, Easing.SinInOut));
                tasks.Add(this.associatedObject.FadeTo(1, length: 300, Easing.SinInOut));
                _ = Task.WhenAll(tasks);
            }
            else
            {
                var view = this.associatedObject;
                var tasks = new List<Task>();
                // Moves the view down by its own Height, so a 60-unit footer ends 60 units below
                // its resting position.
                tasks.Add(view.TranslateTo(0, view.Height, length: 300, Easing.SinInOut));
                tasks.Add(view.FadeTo(0, length: 300, Easing.SinInOut));
                await Task.WhenAll(tasks);

                // The value may flip back to true during the 300 ms wait. Checking it again keeps
                // a view that was shown again from being hidden.
                if (!this.IsPopupVisible)
                {
                    view.IsVisible = false;
                }
            }
        }
    }
}
