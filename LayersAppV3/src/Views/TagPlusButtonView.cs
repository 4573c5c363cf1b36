/*
 * Builds a content view whose constructor only loads its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    public partial class TagPlusButtonView : ContentView
    {
        public TagPlusButtonView()
        {
            InitializeComponent();
        }

    }
}
