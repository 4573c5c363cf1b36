/*
 * Declares the bindable properties through which a page sets up the search box and receives its
 * input, while the child views come from the markup that InitializeComponent loads. None of the
 * properties has a change callback, so this class itself only stores values. Text, place name,
 * colours and time are held for the markup's bindings to read, and the tap and completion commands
 * are only stored here.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// The search box of the home and layers pages: what (free text, TwoWay), where (a place, tap
    /// to choose) and when (a date, tap to choose), plus a QR code button.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchControl : ContentView
    {
        /// <summary>
        /// HasShadow defaults to false and both colours to Transparent until a page sets them.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(SearchControl), false);

        public static readonly BindableProperty PlaceNameProperty =
            BindableProperty.Create(nameof(PlaceName), typeof(string), typeof(SearchControl), default(string));

        public static readonly BindableProperty PrimaryColorProperty =
            BindableProperty.Create(nameof(PrimaryColor), typeof(Color), typeof(SearchControl), Color.Transparent);

        public static readonly BindableProperty SecondaryColorProperty =
            BindableProperty.Create(nameof(SecondaryColor), typeof(Color), typeof(SearchControl), Color.Transparent);

        public static readonly BindableProperty QrTapCommandProperty =
            BindableProperty.Create(nameof(QrTapCommand), typeof(ICommand), typeof(SearchControl), default(ICommand));

        /// <summary>
        /// Defaulting to TwoWay makes a binding written without a Mode both show the view model's
        /// text and write the user's edits back to it.
        /// </summary>
        public static readonly BindableProperty TextInputProperty =
            BindableProperty.Create(nameof(TextInput), typeof(string), typeof(SearchControl), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty TextInputCompletedCommandProperty =
            BindableProperty.Create(nameof(TextInputCompletedCommand), typeof(ICommand), typeof(SearchControl), default(ICommand));

        /// <summary>
        /// Starts at default(DateTime), the value that DateNotNullConverter in this program counts
        /// as no date chosen.
        /// </summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(DateTime), typeof(SearchControl), default(DateTime));

        /// <summary>
        /// WhenTappedCommand, WhereTappedCommand and QrTapCommand stay null unless bound; nothing
        /// in this class checks them or runs them.
        /// </summary>
        public static readonly BindableProperty WhenTappedCommandProperty =
            BindableProperty.Create(nameof(WhenTappedCommand), typeof(ICommand), typeof(SearchControl), default(ICommand));

        public static readonly BindableProperty WhereTappedCommandProperty =
            BindableProperty.Create(nameof(WhereTappedCommand), typeof(ICommand), typeof(SearchControl), default(ICommand));

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public string PlaceName
        {
            get => (string)GetValue(PlaceNameProperty);
            set => SetValue(PlaceNameProperty, value);
        }

        public Color PrimaryColor
        {
            get => (Color)GetValue(PrimaryColorProperty);
            set => SetValue(PrimaryColorProperty, value);
        }

        public Color SecondaryColor
        {
            get => (Color)GetValue(SecondaryColorProperty);
            set => SetValue(SecondaryColorProperty, value);
        }

        public ICommand QrTapCommand
        {
            get => (ICommand)GetValue(QrTapCommandProperty);
            set => SetValue(QrTapCommandProperty, value);
        }

        public string TextInput
        {
            get => (string)GetValue(TextInputProperty);
            set => SetValue(TextInputProperty, value);
        }

        public ICommand TextInputCompletedCommand
        {
            get => (ICommand)GetValue(TextInputCompletedCommandProperty);
            set => SetValue(TextInputCompletedCommandProperty, value);
        }

        public DateTime Time
        {
            get => (DateTime)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public ICommand WhenTappedCommand
        {
            get => (ICommand)GetValue(WhenTappedCommandProperty);
            set => SetValue(WhenTappedCommandProperty, value);
        }

        public ICommand WhereTappedCommand
        {
            get => (ICommand)GetValue(WhereTappedCommandProperty);
            set => SetValue(WhereTappedCommandProperty, value);
        }

        public SearchControl()
        {
            // Loads the compiled markup that creates the child views of this control.
            InitializeComponent();
        }
    }
}
