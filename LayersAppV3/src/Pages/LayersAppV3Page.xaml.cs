/*
 * Constructs the main page: it resolves its view model from the shared container, gives it
 * navigation tied to this page, then makes it the binding context.
 */
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Resources;
using LayersAppV3.Core.ViewModels;
using Unity;
using Xamarin.Forms;

namespace LayersAppV3.Pages
{
    public partial class LayersAppV3Page : BasePage
    {
        public LayersAppV3Page()
        {
            InitializeComponent();

            var viewModel = CoreInit.Container.Resolve<LayersAppV3ViewModel>();

            viewModel.Navigation = new ViewModelNavigation(this);
            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {
        }
    }
}
