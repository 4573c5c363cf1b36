/*
 * Builds a stack layout whose content comes entirely from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    public partial class TagChipView : StackLayout
	{
		public TagChipView ()
		{
			InitializeComponent();
		}	
	}
}
