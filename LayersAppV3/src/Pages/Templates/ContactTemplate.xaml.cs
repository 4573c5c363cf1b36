/*
 * Page for a contact template: when given a plain BaseTemplate as binding context, it swaps in a
 * view model from the container that wraps it.
 */
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
using Unity;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactTemplate : BaseTemplatePage
    {
        public ContactTemplate()
        {
            InitializeComponent();

            SwipeInstructionAnimationSetup(LottieAnimation);
        }

        protected override void OnBindingContextChanged()
        {
            // The exact-type test skips subclasses, and lets the repeat change raised by the
            // assignment below fall through, since the new context is the view model.
            if (BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
            {
                BaseTemplate layoutInfo = BindingContext as BaseTemplate;
                ContactTemplateViewModel viewModel = Core.Init.CoreInit.Container.Resolve<ContactTemplateViewModel>();
                viewModel.Template = layoutInfo;
                BindingContext = viewModel;

                // Grid is 350 tall with an image, otherwise 34.
                viewModel.HeightOfGrid = string.IsNullOrEmpty(viewModel.Image) ? 34 : 350;
            }

            base.OnBindingContextChanged();

        }
    }
}
