/*
 * Builds the detail page around a supplied view model, keeping it in a field and as the binding
 * source.
 */
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    public partial class LayerDetailPage : BasePage
    {
        LayerDetailViewModel _viewModel;

        public LayerDetailPage(LayerDetailViewModel viewModel)
        {
            _viewModel = viewModel;
            BindingContext = viewModel;
            // The binding context is set first, so the elements built from XAML here inherit it.
            InitializeComponent();
        }
    }
}
