/*
 * A StackLayout whose child views are declared in its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryControl : StackLayout
    {
        public CategoryControl()
        {
            // Builds the XAML-declared children, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
