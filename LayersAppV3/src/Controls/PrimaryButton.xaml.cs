/*
 * Code-behind for a button defined in XAML, whose frame, caption label and tap gesture are created
 * by InitializeComponent. The three bindable properties forward their values to those named
 * elements.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// The main call-to-action button: a coloured frame with a caption that runs ActionCommand
    /// when tapped. Inactive buttons keep the command but show the disabled colour.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryButton : Grid
    {
        /// <summary>
        /// The callback fires only when the value changes, so the default false never runs
        /// ApplyIsActive; until IsActive first becomes true, the frame keeps whatever colour the
        /// XAML gives it.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(PrimaryButton), default(bool),
                propertyChanged: (b, o, n) => ((PrimaryButton)b).ApplyIsActive((bool)n));

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(PrimaryButton), default(string),
                propertyChanged: (b, o, n) => ((PrimaryButton)b).textLabel.Text = (string)n);

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// IsActive never touches this command, so only the command's own CanExecute decides
        /// whether a tap does anything.
        /// </summary>
        public static readonly BindableProperty ActionCommandProperty =
            BindableProperty.Create(nameof(ActionCommand), typeof(ICommand), typeof(PrimaryButton), default(ICommand),
                propertyChanged: (b, o, n) => ((PrimaryButton)b).tapGesture.Command = (ICommand)n);

        public ICommand ActionCommand
        {
            get => (ICommand)GetValue(ActionCommandProperty);
            set => SetValue(ActionCommandProperty, value);
        }

        /// <summary>
        /// InitializeComponent must run first, because the property callbacks write to textLabel,
        /// tapGesture and buttonFrame, which it creates.
        /// </summary>
        public PrimaryButton()
        {
            InitializeComponent();
        }

        private void ApplyIsActive(bool value)
        {
            // Dynamic resources, so a theme switch recolours the button.
            buttonFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, value ? "PrimaryColor" : "DisabledButton");
        }
    }
}
