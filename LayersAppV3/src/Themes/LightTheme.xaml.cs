/*
 * Resource dictionary; InitializeComponent loads its XAML-declared entries on construction.
 */
using Xamarin.Forms;

namespace LayersAppV3.Themes {
    public partial class LightTheme : ResourceDictionary {
        public LightTheme () {
            InitializeComponent ();
        }
    }
}
