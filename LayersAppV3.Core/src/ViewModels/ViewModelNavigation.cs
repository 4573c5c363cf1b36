using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Mvvm.Interfaces;
using Unity;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Navigates through the Navigation of the page it was made for; made without a page (as the
    /// container does), it uses the page on screen at the time of each call.
    /// </summary>
    public class ViewModelNavigation : IViewModelNavigation
    {
        private readonly Page _page;

        [InjectionConstructor]
        public ViewModelNavigation()
        {
        }

        public ViewModelNavigation(Page page)
        {
            _page = page;
        }

        private INavigation Navigation => (_page ?? CurrentPage()).Navigation;

        public Task PushAsync(Page page) => Navigation.PushAsync(page);

        public Task PopAsync() => Navigation.PopAsync();

        public Task PushModalAsync(Page page) => Navigation.PushModalAsync(page);

        public Task PopModalAsync() => Navigation.PopModalAsync();

        /// <summary>
        /// The page on screen: the top modal page, else the main page followed down through its
        /// flyout detail, selected tab and navigation stack.
        /// </summary>
        public static Page CurrentPage()
        {
            var page = Application.Current?.MainPage;
            if (page == null)
                return null;

            if (page.Navigation.ModalStack.Count > 0)
                page = page.Navigation.ModalStack.Last();

            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyout:
                        page = flyout.Detail;
                        break;
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        break;
                    case TabbedPage tabbed when tabbed.CurrentPage != null:
                        page = tabbed.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }
    }
}
