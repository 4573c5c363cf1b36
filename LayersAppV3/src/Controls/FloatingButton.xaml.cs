/*
 * A reusable floating button control exposes four bindable properties for active state, tap
 * command, icon and label text, and each one forwards its new value to a named child element.
 * Every property takes the same path: the setter stores the value, the static change callback
 * casts the bindable object and the new value, and an instance Apply method updates the child.
 * Exceptions thrown while applying a value are reported to App Center Crashes and then swallowed.
 * The child elements are only usable after InitializeComponent runs in the constructor.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    public partial class FloatingButton : CustomShadowFrame
    {
        /// <summary>
        /// Defaults to false, and the change callback fires only when the value actually changes.
        /// ApplyIsActive therefore never runs until IsActive is first set to true.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(
                nameof(IsActive), 
                typeof(bool), 
                typeof(FloatingButton),
                default(bool),
                BindingMode.TwoWay,
                propertyChanged: OnIsActiveChanged);

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var view = (FloatingButton)bindable;
                var value = (bool)newValue;
                view.ApplyIsActive(value);
            }
            catch (Exception exception)
            {
                // The error is logged and swallowed, so the property keeps its new value even
                // though the child element was not updated.
                Crashes.TrackError(exception);
            }
        }

        private void ApplyIsActive(bool value)
        {
            // SetDynamicResource links the background to the resource key rather than copying the
            // color once. The button therefore follows later changes to the "PrimaryColor" or
            // "DisabledButton" resource entries.
            if (value)
                buttonFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            else
                buttonFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "DisabledButton");
        }

        public static readonly BindableProperty ActionCommandProperty =
            BindableProperty.Create(
                nameof(ActionCommand),
                typeof(ICommand),
                typeof(FloatingButton),
                default(ICommand),
                BindingMode.TwoWay,
                propertyChanged: OnActionCommandChanged);

        public ICommand ActionCommand
        {
            get => (ICommand)GetValue(ActionCommandProperty);
            set => SetValue(ActionCommandProperty, value);
        }

        private static void OnActionCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var view = (FloatingButton)bindable;
                var value = (ICommand)newValue;
                view.ApplyActionCommand(value);
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        private void ApplyActionCommand(ICommand value)
        {
            // IsActive only changes the background color, so an inactive button still runs this
            // command when tapped.
            tapGesture.Command = value;
        }

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(
                nameof(Icon),
                typeof(ImageSource),
                typeof(FloatingButton),
                default(ImageSource),
                BindingMode.TwoWay,
                propertyChanged: OnIconChanged);

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        private static void OnIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var view = (FloatingButton)bindable;
                var value = (ImageSource)newValue;
                view.ApplyIcon(value);
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// A null source clears the icon, because the value is assigned as it is.
        /// </summary>
        private void ApplyIcon(ImageSource value) => buttonIcon.Source = value;

        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(
                nameof(ButtonText),
                typeof(string),
                typeof(FloatingButton),
                default(string),
                BindingMode.TwoWay,
                propertyChanged: OnButtonTextChanged);

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        private static void OnButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var view = (FloatingButton)bindable;
                var value = (string)newValue;
                view.ApplyButtonText(value);
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// A null value leaves the label empty.
        /// </summary>
        private void ApplyButtonText(string value) => buttonLabel.Text = value;

        public FloatingButton()
        {
            // Must run before any Apply method can reach buttonFrame, tapGesture, buttonIcon or
            // buttonLabel. Property values given where the control is used are applied after the
            // constructor finishes.
            InitializeComponent();
        }
    }
}
