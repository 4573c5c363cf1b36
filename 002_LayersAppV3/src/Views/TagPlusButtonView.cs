using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Models.Content;
using LayersAppV3.Core.Services;
using LayersOntologyDTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    [XamlFilePath("Views/TagPlusButtonView.xaml")]
    public partial class TagPlusButtonView : ContentView
    {
        public TagPlusButtonView()
        {
            // Builds the content from Views/TagPlusButtonView.xaml; this must run before any named
            // element is used.
            InitializeComponent();
        }

    }
}
