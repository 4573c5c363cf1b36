/*
 * Replaces a plain template bound to this page with a view model from the app's container that
 * carries that template.
 */
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewTemplate : BaseTemplatePage
    {
        public WebViewTemplate()
        {
            InitializeComponent();
            SwipeInstructionAnimationSetup(LottieAnimation);
        }

        protected override void OnBindingContextChanged()
        {
            // The exact type comparison means a subclass of BaseTemplate stays bound as is.
            if (BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
            {
                var template = BindingContext as BaseTemplate;

                var vm = (WebviewTemplateViewModel)CoreInit.Container.Resolve(typeof(WebviewTemplateViewModel), null);
                vm.Template = template;
                // Reassigning re-enters this method, but the view model fails the type check, so
                // the swap happens once.
                BindingContext = vm;
            }

            base.OnBindingContextChanged();
        }
    }
}
