/*
 * Builds a media template page that starts the shared swipe-instruction animation and wraps a
 * plain BaseTemplate binding context in a MediaTemplateViewModel.
 */
using Lottie.Forms;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaTemplate : BaseTemplatePage
    {
        public MediaTemplate()
        {
            InitializeComponent();

            // LottieAnimation comes from the XAML, so this must follow InitializeComponent.
            BaseTemplatePage.SwipeInstructionAnimationSetup(LottieAnimation);
        }

        protected override void OnBindingContextChanged()
        {
            // An exact type match skips subclasses and the new view model, so the reassignment
            // below, which raises this handler again, does not loop.
            if(BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
            {
                BaseTemplate template = (BaseTemplate)BindingContext;
                BindingContext = new MediaTemplateViewModel
                {
                    Template = template
                };
            }

            base.OnBindingContextChanged();
        }
    }
}
