/*
 * Records the user's choice about opening points of interest automatically. Each of the two
 * commands writes true or false into the shared app settings and then closes the pop-up page
 * through the dependency service.
 */
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class AutomaticOpenViewModel : BaseViewModel
    {
        private IAppSettings _settings;

        public ICommand YesCommand { get; set; }

        public ICommand NoCommand { get; set; }

        public AutomaticOpenViewModel(IAppSettings settings)
        {
            this._settings = settings;
            YesCommand = new Command(() => SetAutomaticPoiOpening(true));
            NoCommand = new Command(() => SetAutomaticPoiOpening(false));
        }

        private void SetAutomaticPoiOpening(bool setAutomatic)
        {
            _settings.AutomaticPoiOpening = setAutomatic;
            // The pop-up is hidden only after the setting has been written, for either answer.
            DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }
    }
}
