/*
 * Switches the question layout on focus changes: focus makes the grid fill its space and pushes
 * the question down, while unfocus pins the grid to the bottom and clears the top margin.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArOpenQuestionTemplateView : ContentView
    {
        public ArOpenQuestionTemplateView()
        {
            InitializeComponent();
            
        }
        void VisualElement_OnFocused(object sender, FocusEventArgs e)
        {
            GridView.VerticalOptions = LayoutOptions.FillAndExpand;
            // A quarter of the view height, capped at 250; a height of 800 gives 200, while 1200
            // gives 300, clipped to 250.
            var topMargin = Height / 4;
            topMargin = topMargin > 250 ? 250 : topMargin;
            QuestionView.Margin = new Thickness(0, topMargin, 0, 0);
        }
        void VisualElement_OnUnfocused(object sender, FocusEventArgs e)
        {
            GridView.VerticalOptions = LayoutOptions.End;
            QuestionView.Margin = new Thickness(0, 0, 0, -5);
        }
    }
}
