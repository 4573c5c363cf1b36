using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Mvvm.Interfaces
{
    /// <summary>
    /// The page navigation a view model may use, without knowing its page.
    /// </summary>
    public interface IViewModelNavigation
    {
        Task PushAsync(Page page);

        Task PopAsync();

        Task PushModalAsync(Page page);

        Task PopModalAsync();
    }
}
