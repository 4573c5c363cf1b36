/*
 * Slides and fades its attached view in or out whenever the bindable IsPopupVisible value changes.
 * On attach it keeps the view and copies the view's BindingContext onto the behavior each time
 * that context changes, so bindings on IsPopupVisible resolve against the same data as the view.
 * The static change callback casts the bindable back to the behavior and runs the animation. Both
 * directions take 300 ms with SinInOut easing.
 */
namespace LayersAppV3.Behaviors
{
    using Xamarin.Forms;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class FadeUpSpecialBehavior : Behavior<View>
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

        /// <summary>
        /// Defaults to true and binds two-way. Setting true while the value is already true raises
        /// no change, so no animation runs until the value actually differs.
        /// </summary>
        public static readonly BindableProperty IsPopupVisibleProperty =
            BindableProperty.Create(nameof(IsPopupVisible), typeof(bool), typeof(FadeUpSpecialBehavior), true, BindingMode.TwoWay, propertyChanged: OnIsPopupVisibleChanged);

        private static void OnIsPopupVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = bindable as FadeUpSpecialBehavior;
            behavior?.AnimatePopup((bool)newValue);
        }

        private void AnimatePopup(bool showFooter)
        {
            if (showFooter)
            {
                var tasks = new List<Task>();
                this.associatedObject.InputTransparent = false;
                tasks.Add(this.associatedObject.TranslateTo(0, 0, length: 300, Easing.SinInOut));
                tasks.Add(this.associatedObject.FadeTo(1, length: 300, Easing.SinInOut));
                Task.WhenAll(tasks);
            }
            else
            {
                // Input is blocked before the hide animation starts, so taps cannot reach the view
                // while it fades. Hiding moves the view up by its own Height: a 40-unit-tall view
                // ends at a Y offset of -40.
                this.associatedObject.InputTransparent = true;
                var tasks = new List<Task>();
                tasks.Add(this.associatedObject.TranslateTo(0, -this.associatedObject.Height, length: 300, Easing.SinInOut));
                tasks.Add(this.associatedObject.FadeTo(0, length: 300, Easing.SinInOut));
                Task.WhenAll(tasks);
            }
        }
    }
}
