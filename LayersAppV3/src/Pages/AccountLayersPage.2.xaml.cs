/*
 * Runs the bound account layers view model's loading when the page appears, off the UI thread, and
 * reports any failure to App Center crash tracking before rethrowing it.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountLayersPage : BasePage
	{
		public AccountLayersPage ()
		{
			InitializeComponent ();
		}


        protected override async void OnAppearing()
        {
            base.OnAppearing();


            try
            {
                // Another binding context type yields null, failing inside the task and landing in
                // the catch.
                var vm = BindingContext as Core.ViewModels.AccountLayersViewModel;

                await Task.Run(async () =>
                {
                    await vm.OnAppearing();
                });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                throw;
            }

        }
    }
}
