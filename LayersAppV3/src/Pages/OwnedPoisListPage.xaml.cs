/*
 * Code-behind for a page deriving from BasePage, whose constructor only loads its XAML layout,
 * compiled ahead of time.
 */
using System.CodeDom.Compiler;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.Localization;
using LayersAppV3.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Bindables;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnedPoisListPage : BasePage
    {
        public OwnedPoisListPage()
        {
            // Builds the controls declared in the XAML; fields named in that markup stay null
            // until this call returns.
            InitializeComponent();
        }
    }
}
