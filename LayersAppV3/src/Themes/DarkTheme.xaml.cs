/*
 * Resource dictionary filled from its companion XAML markup when instantiated.
 */
using Xamarin.Forms;

namespace LayersAppV3.Themes
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
