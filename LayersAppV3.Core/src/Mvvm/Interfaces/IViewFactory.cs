/*
 * Contract mapping view models to pages. Register pairs a Page type with a BaseViewModel type. The
 * create methods build a page from a view-model type, an instance or a generic argument, with
 * async and constructor-based variants.
 */
using LayersAppV3.Core.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IViewFactory
    {
        void Register<TView, TViewModel>()
            where TView : Page
            where TViewModel : BaseViewModel;

        Task<Page> CreatePageAsync(Type viewModelType);

        Page CreatePage(Type viewModelType);

        Task<Page> CreatePageAsync(BaseViewModel viewModelType);

        Page CreatePage(BaseViewModel viewModel);

        Page CreatePage<TViewModel>()
            where TViewModel : BaseViewModel;

        Page CreatePageViewModelConstructor(BaseViewModel viewModel);
    }
}
