/*
 * Wraps a raw BaseTemplate context in a container-resolved TextTemplateViewModel without any async
 * initialisation. The constructor also prepares the swipe-instruction Lottie animation.
 */
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
using Unity;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    public partial class TextTemplate
    {
        public TextTemplate()
        {
            InitializeComponent();
            SwipeInstructionAnimationSetup(LottieAnimation);
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
            {
                var template = BindingContext as BaseTemplate;
                var vm = CoreInit.Container.Resolve<TextTemplateViewModel>();
                vm.Template = template;
                
                // Reassigning re-runs this override, and the view model fails the exact-type
                // check, so the second pass goes straight to base.
                BindingContext = vm;
            }

            base.OnBindingContextChanged();
        }
    }
}
