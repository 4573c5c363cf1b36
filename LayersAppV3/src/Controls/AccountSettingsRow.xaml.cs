/*
 * A StackLayout row control with four bindable properties (BadgeCount, Text, Action, Icon), each
 * copied into a named child from its XAML by a static property-changed callback. The children are
 * two labels, a badge frame, an icon and a tap-gesture holder. Callbacks fire only when a value
 * changes, so an unset property leaves its child as InitializeComponent built it. Three callbacks
 * catch exceptions, report them to App Center Crashes and fall back to a fixed state instead of
 * throwing.
 */
using LayersAppV3.Core.Mvvm.Interfaces;
using Microsoft.AppCenter.Crashes;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountSettingsRow : StackLayout
    {
        public static readonly BindableProperty BadgeCountProperty =
            BindableProperty.Create(nameof(BadgeCount), typeof(int), typeof(AccountSettingsRow), 0, BindingMode.OneWay, propertyChanged: OnBadgeCountChanged);

        /// <summary>
        /// Shows the count as badge text and hides the frame with opacity 0 when the count is 0,
        /// otherwise shows it; for example 3 gives "3" at opacity 1. Any exception hides the badge.
        /// </summary>
        private static void OnBadgeCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AccountSettingsRow control = (AccountSettingsRow)bindable;
            try
            {
                int count = (int)newValue;
                control.BadgeLabel.Text = count.ToString();
                control.BadgeFrame.Opacity = 1;
                if (count == 0)
                    control.BadgeFrame.Opacity = 0;
                else
                    control.BadgeFrame.Opacity = 1;

            }
            catch (Exception e)
            {
                control.BadgeFrame.Opacity = 0;
                Crashes.TrackError(e);
            }
        }
        public int BadgeCount
        {
            get
            {
                return (int)GetValue(BadgeCountProperty);
            }
            set
            {
                SetValue(BadgeCountProperty, value);

            }
        }
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(AccountSettingsRow), null, BindingMode.OneWay, propertyChanged: OnTextChanged);

        /// <summary>
        /// A null value clears the label; if the update throws, the label falls back to "Settings".
        /// </summary>
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AccountSettingsRow control = (AccountSettingsRow)bindable;
            try
            {
                string text = (string)newValue;
                control.TextLabel.Text = text;

            }
            catch (Exception e)
            {
                control.TextLabel.Text = "Settings";
                Crashes.TrackError(e);
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);

            }
            set
            {
                SetValue(TextProperty, value);

            }
        }

        public static readonly BindableProperty ActionProperty =
            BindableProperty.Create(nameof(Action), typeof(ICommand), typeof(AccountSettingsRow), null, BindingMode.OneWay, propertyChanged: OnActionChanged);

        private static void OnActionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AccountSettingsRow control = (AccountSettingsRow)bindable;
            try
            {
                // Although Action is typed ICommand, this cast accepts only IAsyncDelegateCommand
                // or null. Any other ICommand throws InvalidCastException, which is tracked, and
                // TapGestureStack keeps its previous command. Null clears the tap command.
                IAsyncDelegateCommand command = (IAsyncDelegateCommand)newValue;
                control.TapGestureStack.Command = command;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public ICommand Action
        {
            get
            {
                return (ICommand)GetValue(ActionProperty);

            }
            set
            {
                SetValue(ActionProperty, value);

            }
        }
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(AccountSettingsRow), null, BindingMode.OneWay, propertyChanged: IconChanged);

        /// <summary>
        /// Unlike the other callbacks this one has no try/catch, so an exception here propagates to
        /// whoever set Icon.
        /// </summary>
        private static void IconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AccountSettingsRow control = (AccountSettingsRow)bindable;
            control.icon.Text = (string)newValue;
        }

        public string Icon
        {
            get
            {
                return (string)GetValue(IconProperty);

            }
            set
            {
                SetValue(IconProperty, value);

            }
        }
        /// <summary>
        /// Creates the named children that every property callback writes to; properties set from
        /// XAML or bindings are applied after this.
        /// </summary>
        public AccountSettingsRow()
        {
            InitializeComponent();
        }
    }
}
