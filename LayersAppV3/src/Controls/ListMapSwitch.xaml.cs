/*
 * A two-segment toggle frame: its bindable IsMapActive flag decides which segment is highlighted,
 * and a tap on either segment runs a bound command instead of flipping the flag. Setting
 * IsMapActive, through a binding or in code, calls OnIsMapActiveChanged, which repaints both
 * segments through ApplyIsMapActive and reports any exception to AppCenter Crashes instead of
 * throwing it. Both tap handlers go through ExecuteCommand, which skips a missing command.
 */
using LayersAppV3.Core.Theme;
using Microsoft.AppCenter.Crashes;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListMapSwitch : Frame
    {
        /// <summary>
        /// The change callback does not run for the default value false, so the segment colors stay
        /// as the XAML declares them until IsMapActive first changes.
        /// </summary>
        public static readonly BindableProperty IsMapActiveProperty =
            BindableProperty.Create(nameof(IsMapActive), typeof(bool), typeof(ListMapSwitch), false, BindingMode.TwoWay, propertyChanged: OnIsMapActiveChanged);

        public static readonly BindableProperty OnListTapCommandProperty =
            BindableProperty.Create(nameof(OnListTapCommand), typeof(ICommand), typeof(ListMapSwitch), null, BindingMode.TwoWay);

        public static readonly BindableProperty OnMapTapCommandProperty =
            BindableProperty.Create(nameof(OnMapTapCommand), typeof(ICommand), typeof(ListMapSwitch), null, BindingMode.TwoWay);

        public ListMapSwitch()
        {
            InitializeComponent();
        }

        public bool IsMapActive
        {
            get => (bool)GetValue(IsMapActiveProperty);
            set => SetValue(IsMapActiveProperty, value);
        }

        public ICommand OnListTapCommand
        {
            get => (ICommand)GetValue(OnListTapCommandProperty);
            set => SetValue(OnListTapCommandProperty, value);
        }

        public ICommand OnMapTapCommand
        {
            get => (ICommand)GetValue(OnMapTapCommandProperty);
            set => SetValue(OnMapTapCommandProperty, value);
        }

        /// <summary>
        /// A tap leaves IsMapActive unchanged; only the bound command runs.
        /// </summary>
        void OnListTap_Tapped(object sender, EventArgs e)
        {
            ExecuteCommand(OnListTapCommand);
        }

        void OnMapTap_Tapped(object sender, EventArgs e)
        {
            ExecuteCommand(OnMapTapCommand);
        }

        void ExecuteCommand(ICommand command)
        {
            // An unbound command makes the tap do nothing.
            if (command == null)
                return;

            // CanExecute and Execute both receive null as their parameter, so commands bound here
            // cannot depend on one.
            if (command.CanExecute(null))
                command.Execute(null);
        }

        static void OnIsMapActiveChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                // The cast holds because the property is registered on ListMapSwitch.
                var listMapSwitch = (ListMapSwitch)bindable;

                var value = (bool)newValue;
                listMapSwitch.ApplyIsMapActive(value);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The two segments always get opposite styles: true fills trueMapOpened with the darker
        /// primary color and white text while falseMapOpened goes transparent with primary-colored
        /// text, and false swaps them.
        /// </summary>
        void ApplyIsMapActive(bool value)
        {
            if (value)
            {
                trueMapOpened.BackgroundColor = Color.FromHex(Colors.DARKERPRIMARYCOLOR);
                trueMapOpenedLabel.TextColor = Color.White;
                trueMapOpenedImage.TextColor = Color.White;

                falseMapOpened.BackgroundColor = Color.Transparent;
                falseMapOpenedLabel.TextColor = Color.FromHex(Colors.DARKERPRIMARYCOLOR);
                falseMapOpenedImage.TextColor = Color.FromHex(Colors.DARKERPRIMARYCOLOR);
            }
            else
            {
                trueMapOpened.BackgroundColor = Color.Transparent;
                trueMapOpenedLabel.TextColor = Color.FromHex(Colors.DARKERPRIMARYCOLOR);
                trueMapOpenedImage.TextColor = Color.FromHex(Colors.DARKERPRIMARYCOLOR);

                falseMapOpened.BackgroundColor = Color.FromHex(Colors.DARKERPRIMARYCOLOR);
                falseMapOpenedLabel.TextColor = Color.White;
                falseMapOpenedImage.TextColor = Color.White;
            }
        }
    }
}
