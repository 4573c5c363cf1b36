// Stand-in for the Xamarin.RangeSlider package (not served here): RangeSlider, a slider with a
// lower and an upper thumb. It keeps its range and values as bindable properties, raises the
// change events and formats the thumb labels; nothing is drawn.
using System;
using Xamarin.Forms;
using Xamarin.RangeSlider.Common;

namespace Xamarin.RangeSlider.Forms
{
    /// <summary>
    /// Holds the range, the step, both thumb values and the display settings as bindable
    /// properties, and draws nothing, unlike the real slider. The lower and upper values bind
    /// two-way by default. Their property-changed callbacks raise LowerValueChanged or
    /// UpperValueChanged, and Xamarin.Forms calls those callbacks only when the new value differs
    /// from the old. Nothing here clamps a value to the range, orders the two thumbs or snaps to
    /// StepValue.
    /// </summary>
    public class RangeSlider : View
    {
        public static readonly BindableProperty MinimumValueProperty =
            BindableProperty.Create(nameof(MinimumValue), typeof(float), typeof(RangeSlider), 0f);

        public static readonly BindableProperty MaximumValueProperty =
            BindableProperty.Create(nameof(MaximumValue), typeof(float), typeof(RangeSlider), 1f);

        public static readonly BindableProperty StepValueProperty =
            BindableProperty.Create(nameof(StepValue), typeof(float), typeof(RangeSlider), 0f);

        public static readonly BindableProperty LowerValueProperty =
            BindableProperty.Create(nameof(LowerValue), typeof(float), typeof(RangeSlider), 0f, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RangeSlider)b).LowerValueChanged?.Invoke(b, EventArgs.Empty));

        public static readonly BindableProperty UpperValueProperty =
            BindableProperty.Create(nameof(UpperValue), typeof(float), typeof(RangeSlider), 1f, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RangeSlider)b).UpperValueChanged?.Invoke(b, EventArgs.Empty));

        public static readonly BindableProperty StepValueContinuouslyProperty =
            BindableProperty.Create(nameof(StepValueContinuously), typeof(bool), typeof(RangeSlider), false);

        public static readonly BindableProperty ActiveColorProperty =
            BindableProperty.Create(nameof(ActiveColor), typeof(Color), typeof(RangeSlider), Color.Default);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RangeSlider), Color.Default);

        public static readonly BindableProperty TextSizeProperty =
            BindableProperty.Create(nameof(TextSize), typeof(double), typeof(RangeSlider), 10d);

        public static readonly BindableProperty BarHeightProperty =
            BindableProperty.Create(nameof(BarHeight), typeof(int), typeof(RangeSlider), 0);

        public static readonly BindableProperty MaterialUIProperty =
            BindableProperty.Create(nameof(MaterialUI), typeof(bool), typeof(RangeSlider), false);

        public static readonly BindableProperty ShowTextAboveThumbsProperty =
            BindableProperty.Create(nameof(ShowTextAboveThumbs), typeof(bool), typeof(RangeSlider), false);

        public static readonly BindableProperty MinThumbTextHiddenProperty =
            BindableProperty.Create(nameof(MinThumbTextHidden), typeof(bool), typeof(RangeSlider), false);

        public static readonly BindableProperty MaxThumbTextHiddenProperty =
            BindableProperty.Create(nameof(MaxThumbTextHidden), typeof(bool), typeof(RangeSlider), false);

        public event EventHandler LowerValueChanged;
        public event EventHandler UpperValueChanged;

        /// <summary>Gives the text shown for a thumb at a value.</summary>
        public event Func<Thumb, float, string> FormatLabel;

        public float MinimumValue
        {
            get => (float)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public float MaximumValue
        {
            get => (float)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        /// <summary>Dragging moves a thumb in steps of this size; 0 means no step.</summary>
        public float StepValue
        {
            get => (float)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public float LowerValue
        {
            get => (float)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public float UpperValue
        {
            get => (float)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        /// <summary>Snaps to the step while the thumb is dragged, not only when it is let go.</summary>
        public bool StepValueContinuously
        {
            get => (bool)GetValue(StepValueContinuouslyProperty);
            set => SetValue(StepValueContinuouslyProperty, value);
        }

        public Color ActiveColor
        {
            get => (Color)GetValue(ActiveColorProperty);
            set => SetValue(ActiveColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double TextSize
        {
            get => (double)GetValue(TextSizeProperty);
            set => SetValue(TextSizeProperty, value);
        }

        public int BarHeight
        {
            get => (int)GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }

        public bool MaterialUI
        {
            get => (bool)GetValue(MaterialUIProperty);
            set => SetValue(MaterialUIProperty, value);
        }

        public bool ShowTextAboveThumbs
        {
            get => (bool)GetValue(ShowTextAboveThumbsProperty);
            set => SetValue(ShowTextAboveThumbsProperty, value);
        }

        public bool MinThumbTextHidden
        {
            get => (bool)GetValue(MinThumbTextHiddenProperty);
            set => SetValue(MinThumbTextHiddenProperty, value);
        }

        public bool MaxThumbTextHidden
        {
            get => (bool)GetValue(MaxThumbTextHiddenProperty);
            set => SetValue(MaxThumbTextHiddenProperty, value);
        }

        /// <summary>The text a thumb shows: FormatLabel's answer, else the value itself.</summary>
        public string GetThumbText(Thumb thumb)
        {
            var value = thumb == Thumb.Lower ? LowerValue : UpperValue;
            // With several FormatLabel handlers attached, the call returns only the last handler's
            // string. A null from it, or no handler at all, falls back to the float's own
            // ToString.
            return FormatLabel?.Invoke(thumb, value) ?? value.ToString();
        }
    }
}
