/*
 * Swaps a bound BaseTemplate for a view model resolved from the container, initialises it with
 * that template, and rebinds the page to it.
 */
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels.Templates;
using LayersAppV3.Pages.Templates;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace LayersAppV3.Pages.CustomTemplates
{
    public partial class MutipleChoiceTemplate : BaseTemplatePage
    {
        public MutipleChoiceTemplate()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Turns off the iOS safe-area inset each time the page appears.
            On<iOS>().SetUseSafeArea(false);
        }

        protected override async void OnBindingContextChanged()
        {
            // The exact type comparison means subclasses of BaseTemplate are not wrapped.
            if (BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
            {
                var baseTemplate = BindingContext as BaseTemplate;

                var vm = (MutipleChoiceTemplateViewModel)CoreInit.Container.Resolve(typeof(MutipleChoiceTemplateViewModel), null);
                vm.Template = baseTemplate;
                try
                {
                    await vm.InitAsync();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    // The error is reported, then rethrown, so the page is never rebound.
                    throw;
                }
                // This assignment raises OnBindingContextChanged again, but the new context is the
                // view model and fails the type check.
                BindingContext = vm;
            }
            base.OnBindingContextChanged();
        }


        async Task StartAnimation()
        {
        }

        void EndedAnimation(MutipleChoiceTemplateViewModel obj)
        {
        }
    }
}
