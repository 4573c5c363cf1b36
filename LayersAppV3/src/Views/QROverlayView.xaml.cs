/*
 * Builds a content view from XAML compiled at build time; the constructor only loads that markup.
 */
using LayersAppV3.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QROverlayView : ContentView
	{
		public QROverlayView()
		{
			InitializeComponent();
		}

	}
}
