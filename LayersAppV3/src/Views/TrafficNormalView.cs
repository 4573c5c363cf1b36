/*
 * Builds a stack layout whose constructor only loads its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    public partial class TrafficNormalView : StackLayout
    {
        public TrafficNormalView()
        {
            InitializeComponent();
        }

    }
}
