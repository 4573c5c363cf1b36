/*
 * Contract to initialize a popup page, optionally with a given page, show it, and hide it
 * awaitably.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IPopUpPageService
    {
        void InitPopUpPage(Page page = null);

        void ShowPopUpPage();

        Task HidePopUpPage();
    }
}
