/*
 * Code-behind for a page whose constructor only loads its XAML layout, which the attribute
 * compiles at build time.
 */
using LayersAppV3.Core.ViewModels.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactTemplate : BaseTemplatePage
    {
        public ContactTemplate()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }

    }
}
