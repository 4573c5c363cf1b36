/*
 * Connects the page's view to its HomeViewModel whenever the binding context changes. The view
 * model receives a delegate that focuses the date picker and a factory that builds an initialized
 * tabbed page carrying a navigation argument. Appearing is forwarded to the view model.
 */
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        private HomeViewModel _vm;

        public HomePage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _vm = BindingContext as HomeViewModel;

            // Passed as a method group, so the view model can focus the picker without referencing
            // the control.
            _vm.OpenDatePicker = DatePicker.Focus;
            // Lets the view model open the layers and profile tabs on what was chosen here.
            _vm.CreateTabbedPage = argument =>
            {
                var tabs = new CustomTabbedPage();
                tabs.Init();
                tabs.SetNavigationArgument(argument);
                return tabs;
            };
        }

        protected override void OnAppearing()
        {
            // Skipped when no HomeViewModel has been bound.
            _vm?.OnAppearing();
        }
    }
}
