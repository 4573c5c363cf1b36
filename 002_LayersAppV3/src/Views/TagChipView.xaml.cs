using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Models.Content;
using LayersAppV3.Core.Services;
using LayersOntologyDTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    [XamlFilePath("Views/TagChipView.xaml")]
    public partial class TagChipView : StackLayout
	{
		public TagChipView ()
		{
			// Loads the children declared in Views/TagChipView.xaml; named elements exist only
			// after this call.
			InitializeComponent();
		}	
	}
}
