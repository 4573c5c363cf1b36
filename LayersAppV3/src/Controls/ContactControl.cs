/*
 * Lays out three labels in one horizontal row built in code. Each of the four bindable properties
 * copies its new value into one of those labels or into the tap gesture, so the row shows whatever
 * the bound contact holds. The tap gesture covers the whole row.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// One contact row of the contact template: icon, kind (Name) and value. Tapping it runs
    /// ButtonCommand.
    /// </summary>
    public class ContactControl : ContentView
    {
        private readonly Label _iconLabel;
        private readonly Label _nameLabel;
        private readonly Label _valueLabel;
        private readonly TapGestureRecognizer _tapGesture;

        /// <summary>
        /// The icon text is drawn in the icon font set in the constructor, so it must be a glyph of
        /// that font.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(ContactControl), default(string),
                propertyChanged: (b, o, n) => ((ContactControl)b)._iconLabel.Text = (string)n);

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(ContactControl), default(string),
                propertyChanged: (b, o, n) => ((ContactControl)b)._nameLabel.Text = (string)n);

        /// <summary>
        /// A null value leaves the value label without text.
        /// </summary>
        public static readonly BindableProperty ContactValueProperty =
            BindableProperty.Create(nameof(ContactValue), typeof(string), typeof(ContactControl), default(string),
                propertyChanged: (b, o, n) => ((ContactControl)b)._valueLabel.Text = (string)n);

        /// <summary>
        /// The command runs with no parameter, since CommandParameter is never set on the gesture.
        /// </summary>
        public static readonly BindableProperty ButtonCommandProperty =
            BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(ContactControl), default(ICommand),
                propertyChanged: (b, o, n) => ((ContactControl)b)._tapGesture.Command = (ICommand)n);

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public string ContactValue
        {
            get => (string)GetValue(ContactValueProperty);
            set => SetValue(ContactValueProperty, value);
        }

        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public ContactControl()
        {
            // The fixed 30-unit width lines up the names of stacked rows, whatever width each
            // glyph has.
            _iconLabel = new Label { FontSize = 18, WidthRequest = 30, VerticalTextAlignment = TextAlignment.Center };
            // Dynamic resources resolve from the app resources at run time and follow any later
            // change to them.
            _iconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesome5ProLight");
            _iconLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

            _nameLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            _nameLabel.SetDynamicResource(Label.FontFamilyProperty, "NunitoBold");

            // EndAndExpand gives this label the spare width of the row, which pushes the value to
            // the right edge after the name.
            _valueLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalTextAlignment = TextAlignment.Center };
            _valueLabel.SetDynamicResource(Label.TextColorProperty, "TextColorGrey");

            _tapGesture = new TapGestureRecognizer();
            GestureRecognizers.Add(_tapGesture);
            // The padding puts 8 units above and below the labels, so a row is as tall as its
            // tallest label plus 16.
            Content = new StackLayout
            {
                Padding = new Thickness(0, 8),
                Orientation = StackOrientation.Horizontal,
                Children = { _iconLabel, _nameLabel, _valueLabel }
            };
        }
    }
}
