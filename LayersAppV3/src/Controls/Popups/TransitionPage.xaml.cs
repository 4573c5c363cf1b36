using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.ViewModels.PopUps;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls.Popups
{
    /// <summary>
    /// The short animation between the layer list and the map: a circle moves from (StartX,
    /// StartY) to (EndX, EndY) in DurationInMs, after which the popup hides itself.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransitionPage : PopUpBasePage
    {
        public TransitionPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (BindingContext is TransitionViewModel vm)
                {
                    circle.TranslationX = vm.StartX;
                    circle.TranslationY = vm.StartY;
                    await circle.TranslateTo(vm.EndX, vm.EndY, (uint)Math.Max(0, vm.DurationInMs), Easing.CubicInOut);
                }
                await DependencyService.Get<IPopUpPageService>().HidePopUpPage();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public override Task Dissapear() => Task.CompletedTask;
    }
}
