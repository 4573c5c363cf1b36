using LayersDTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    public partial class CustomCheckMark : ContentView
    {
        public CustomCheckMark()
        {
            InitializeComponent();
            // InitializeComponent has to run first because it creates iconLabel, which SetImage
            // writes to; the Empty look is set here because assigning a value equal to the Empty
            // default does not raise AnswerStateChanged.
            SetImage(AnswerState.Empty, this);
        }

        /// <summary>
        /// OneWay binding: the view model drives the icon, and the control never pushes a value
        /// back to its source.
        /// </summary>
        public static readonly BindableProperty CurrentAnsweredProperty = BindableProperty.Create(
            propertyName: "CurrentAnswered",
            returnType: typeof(AnswerState),
            declaringType: typeof(CustomCheckMark),
            defaultValue: AnswerState.Empty,
            defaultBindingMode: BindingMode.OneWay,
            null,
            propertyChanged: AnswerStateChanged);

        public AnswerState CurrentAnswered
        {
            get { return (AnswerState)GetValue(CurrentAnsweredProperty); }
            set { SetValue(CurrentAnsweredProperty, value); }
        }

        /// <summary>
        /// Called by the binding system after each change of CurrentAnswered; newValue is the state
        /// just set, and oldValue is ignored.
        /// </summary>
        static void AnswerStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var state = (AnswerState)newValue;
            var control = bindable as CustomCheckMark;
            SetImage(state, control);
        }

        /// <summary>
        /// Maps each state to a glyph and colour on iconLabel. The colours come from application
        /// resources, so Application.Current.Resources must hold Color entries under "Question",
        /// "Incorrect" and "Correct" before any control is built.
        /// </summary>
        static void SetImage(AnswerState answerState, CustomCheckMark control)
        {
            switch (answerState)
            {
                case AnswerState.Empty:
                    control.iconLabel.Text = "\uf111";
                    control.iconLabel.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["Question"];
                    break;
                case AnswerState.Current:
                    control.iconLabel.Text = "\uf192";
                    control.iconLabel.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["Question"];
                    break;
                case AnswerState.Wrong:
                    control.iconLabel.Text = "\uf057";
                    control.iconLabel.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["Incorrect"];
                    break;
                case AnswerState.Correct:
                    control.iconLabel.Text = "\uf058";
                    control.iconLabel.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["Correct"];
                    break;
                // FillIn looks exactly like Correct.
                case AnswerState.FillIn:
                    control.iconLabel.Text = "\uf058";
                    control.iconLabel.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["Correct"];
                    break;
                // Any other value gets the same look as Empty.
                default:
                    control.iconLabel.Text = "\uf111";
                    control.iconLabel.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["Question"];
                    break;
            }
        }
    }
}
