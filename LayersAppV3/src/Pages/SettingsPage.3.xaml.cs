/*
 * Code-behind for a settings page built on BasePage, whose constructor only loads its compiled
 * XAML layout.
 */
using LayersApp.Controllers;
using LayersAppV3.Controllers;
using LayersAppV3.Core.Informator;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BasePage
    {
        public SettingsPage()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        } 
    }
}
