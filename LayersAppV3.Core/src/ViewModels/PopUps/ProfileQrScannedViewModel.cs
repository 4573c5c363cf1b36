/*
 * Backs a pop-up that shows a company's image and name, with a command to close it.
 */
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm.Interfaces;
using Xamarin.Forms;

using System.Windows.Input;

namespace LayersAppV3.Core.ViewModels.PopUps
{
    public class ProfileQrScannedViewModel : BaseViewModel
    {
        /// <summary>
        /// Each read builds a new Command, which hides the current pop-up through the platform
        /// service.
        /// </summary>
        public ICommand ClosePopupCommand => new Command(() => DependencyService.Get<IPopUpPageService>().HidePopUpPage());
        public string CompanyImageUrl { get; set; }
        public string CompanyName { get; set; }
    }
}
