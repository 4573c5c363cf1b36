using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm.Interfaces;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Knows which page (or view) shows which view model, and builds it: the page gets the view
    /// model as its binding context, the view model gets the page's navigation.
    /// </summary>
    public class ViewFactory : IViewFactory
    {
        public static ViewFactory Instance { get; } = new ViewFactory();

        private readonly Dictionary<Type, Type> _pages = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();

        public void Register<TView, TViewModel>()
            where TView : Page
            where TViewModel : BaseViewModel
        {
            _pages[typeof(TViewModel)] = typeof(TView);
        }

        public void RegisterView<TView, TViewModel>()
            where TView : View
            where TViewModel : BaseViewModel
        {
            _views[typeof(TViewModel)] = typeof(TView);
        }

        public Page CreatePage(Type viewModelType) =>
            CreatePage((BaseViewModel)CoreInit.Container.Resolve(viewModelType));

        public async Task<Page> CreatePageAsync(Type viewModelType) =>
            await CreatePageAsync(await Task.Run(() => (BaseViewModel)CoreInit.Container.Resolve(viewModelType)));

        /// <summary>
        /// The page is built on the main thread, as views must be.
        /// </summary>
        public Task<Page> CreatePageAsync(BaseViewModel viewModel) =>
            MainThread.InvokeOnMainThreadAsync(() => CreatePage(viewModel));

        public Page CreatePage(BaseViewModel viewModel) =>
            Bind((Page)Activator.CreateInstance(Lookup(_pages, viewModel)), viewModel);

        public Page CreatePage<TViewModel>() where TViewModel : BaseViewModel => CreatePage(typeof(TViewModel));

        /// <summary>
        /// For pages whose constructor takes their view model.
        /// </summary>
        public Page CreatePageViewModelConstructor(BaseViewModel viewModel) =>
            Bind((Page)Activator.CreateInstance(Lookup(_pages, viewModel), viewModel), viewModel);

        /// <summary>
        /// A view shows its view model but has no navigation of its own.
        /// </summary>
        public View CreateView(BaseViewModel viewModel)
        {
            var view = (View)Activator.CreateInstance(Lookup(_views, viewModel));
            view.BindingContext = viewModel;
            return view;
        }

        private static Page Bind(Page page, BaseViewModel viewModel)
        {
            viewModel.Navigation = new ViewModelNavigation(page);
            page.BindingContext = viewModel;
            return page;
        }

        /// <summary>
        /// The registration of the view model's own type, else of the nearest base type.
        /// </summary>
        private static Type Lookup(Dictionary<Type, Type> registrations, BaseViewModel viewModel)
        {
            for (var type = viewModel.GetType(); type != null; type = type.BaseType)
            {
                if (registrations.TryGetValue(type, out var viewType))
                    return viewType;
            }

            throw new InvalidOperationException($"No view is registered for {viewModel.GetType().Name}.");
        }
    }
}
