/*
 * Resource dictionary whose entries load from its paired XAML on construction.
 */
using Xamarin.Forms;

namespace LayersAppV3.Themes
{
    public partial class BaseTheme : ResourceDictionary
    {
        public BaseTheme()
        {
            InitializeComponent();
        }
    }
}
