/*
 * Rebinds the page from a BaseTemplate to an ImageTemplateViewModel synchronously, with no async
 * initialization step, and chooses image scaling by device idiom.
 */
using LayersAppV3.Core.ViewModels.Templates;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Unity;
using Xamarin.Forms;
using LayersDTO.Templating;
using LayersAppV3.Core.Init;
using LayersAppV3.Core;

namespace LayersAppV3.Pages.Templates
{
	public partial class ImageTemplate : BaseTemplatePage
	{
		
		public ImageTemplate()
		{
			InitializeComponent();
			SwipeInstructionAnimationSetup(LottieAnimation);

			if(Device.Idiom == TargetIdiom.Tablet)
			{
				// Tablets stretch the image to fill its bounds, which may distort it; other idioms
				// use AspectFit to keep its proportions and letterbox instead.
				TemplateImage.Aspect = Aspect.Fill;
			}
			else
			{
				TemplateImage.Aspect = Aspect.AspectFit;
			}
		}

		protected override void OnBindingContextChanged()
		{
			if(BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
			{
				BaseTemplate template = BindingContext as BaseTemplate;
				var vm = (ImageTemplateViewModel)CoreInit.Container.Resolve(typeof(ImageTemplateViewModel));

				vm.Template = template;

				BindingContext = vm;
			}

			base.OnBindingContextChanged();
		}
	}
}
