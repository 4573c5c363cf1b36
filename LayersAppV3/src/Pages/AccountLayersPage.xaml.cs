/*
 * Code-behind that starts the bound view model's appearance work on a thread-pool thread whenever
 * the page shows, logging errors to App Center.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountLayersPage : BasePage
    {
        public AccountLayersPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                var vm = BindingContext as Core.ViewModels.AccountLayersViewModel;

                await Task.Run(async () =>
                {
                    await vm.OnAppearing();
                });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                // Because OnAppearing is async void, the rethrown error surfaces as an unhandled
                // exception on the UI context rather than to a caller.
                throw;
            }
        }
    }
}
