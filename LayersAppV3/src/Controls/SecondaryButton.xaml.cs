/*
 * A bindable button built on a Grid that shows one of two visuals, active or inactive, and runs a
 * command when tapped. Each bindable property has a static change callback that casts the bindable
 * object and the new value, then hands them to an instance Apply method that updates the named
 * XAML children. Any exception in a callback is reported to App Center Crashes and swallowed, so a
 * bad binding is recorded without crashing the page.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    public partial class SecondaryButton : Grid
    {
		/// <summary>
		/// The default is false, and the change callback runs only when the value actually changes,
		/// so until IsActive becomes true the visibility set in XAML stands.
		/// </summary>
		public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(
                nameof(IsActive),
                typeof(bool),
                typeof(SecondaryButton),
                default(bool),
                BindingMode.OneWay,
                propertyChanged: OnIsActiveChanged);

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var button = (SecondaryButton)bindable;
                var isActive = (bool)newValue;
                button.ApplyIsActive(isActive);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// Exactly one visual is shown at a time: true shows activeButton and hides unActiveButton,
        /// and false does the reverse.
        /// </summary>
        private void ApplyIsActive(bool value)
        {
            unActiveButton.IsVisible = !value;
            activeButton.IsVisible = value;
        }

        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(
                nameof(ButtonText),
                typeof(string),
                typeof(SecondaryButton),
                default(string),
                BindingMode.OneWay,
                propertyChanged: OnButtonTextChanged);

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        private static void OnButtonTextChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var button = (SecondaryButton)bindable;
                var value = (string)newValue;
                button.ApplyButtonText(value);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// Both labels get the same text, so switching IsActive never changes the caption the user
        /// sees; a null value clears both.
        /// </summary>
        private void ApplyButtonText(string value)
        {
            textLabelActive.Text = value;
            textLabelUnActive.Text = value;
        }

        public static readonly BindableProperty ActionCommandProperty =
        BindableProperty.Create(
            nameof(ActionCommand),
            typeof(ICommand),
            typeof(SecondaryButton),
            default(ICommand),
            BindingMode.OneWay,
            propertyChanged: OnActionCommandChanged);

        public ICommand ActionCommand
        {
            get => (ICommand)GetValue(ActionCommandProperty);
            set => SetValue(ActionCommandProperty, value);
        }

        private static void OnActionCommandChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var button = (SecondaryButton)bindable;
                var value = (ICommand)newValue;
                button.ApplyActionCommand(value);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// The command is attached to the tap gesture, so assigning null leaves the gesture with no
        /// command to run.
        /// </summary>
        private void ApplyActionCommand(ICommand value)
        {
            tapGesture.Command = value;
        }

        /// <summary>
        /// InitializeComponent builds the named children from XAML that the Apply methods write to.
        /// </summary>
        public SecondaryButton()
        {
            InitializeComponent();
        }
    }
}
