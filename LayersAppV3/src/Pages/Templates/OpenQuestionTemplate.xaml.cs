/*
 * Replaces a raw BaseTemplate binding context with an OpenQuestionTemplateViewModel taken from the
 * Unity container. It initialises that view model asynchronously before rebinding the page to it.
 * When the page appears, it turns off the iOS safe area.
 */
using System;
using System.Threading.Tasks;
using Com.OneSignal;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    public partial class OpenQuestionTemplate : BaseTemplatePage
    {
        public OpenQuestionTemplate()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only iOS reads this setting; it lets content extend under the status bar and home
            // indicator.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);
        }

        protected override async void OnBindingContextChanged()
        {
            // The exact type comparison excludes subclasses and the view model itself, so the
            // reassignment below re-enters this override without repeating the work.
            if (BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
            {
                var template = BindingContext as BaseTemplate;
                var vm = CoreInit.Container.Resolve<OpenQuestionTemplateViewModel>();
                vm.Template = template;
                try
                {
                    await vm.InitAsync();
                }
                catch (Exception e)
                {
                    // The error is reported to App Center and rethrown, and the binding context
                    // stays the raw template.
                    Crashes.TrackError(e);
                    throw;
                }

                // This runs only after InitAsync finishes, so bindings first see loaded data.
                BindingContext = vm;
            }

            base.OnBindingContextChanged();
        }


        private async Task StartAnimation()
        {
        }


        private void EndedAnimation(OpenQuestionTemplateViewModel obj)
        {
        }
    }
}
