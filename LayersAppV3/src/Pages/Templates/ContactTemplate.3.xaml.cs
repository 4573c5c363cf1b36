/*
 * Turns a raw BaseTemplate binding context into an initialized ContactTemplateViewModel and
 * rebinds the page to it, after the constructor sets up the swipe-instruction animation on
 * LottieAnimation.
 */
using LayersAppV3.Controls;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Resources;
using LayersAppV3.Core.ViewModels.Templates;
using LayersAppV3.Helpers;
using LayersAppV3.Pages.CustomViewCells;
using LayersAppV3.Resources;
using LayersAppV3.Resources.Styling;
using LayersDTO;
using LayersDTO.Design;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xfx;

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

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

	protected override async void OnBindingContextChanged()
		{
			// GetType equality matches BaseTemplate exactly, not subclasses; assigning the view
			// model below re-enters this method, which then skips this branch and only calls the
			// base.
			if(BindingContext != null && BindingContext.GetType() == typeof(LayersDTO.Templating.BaseTemplate))
			{
				LayersDTO.Templating.BaseTemplate baseTemplate = BindingContext as LayersDTO.Templating.BaseTemplate;
				var vm = (ContactTemplateViewModel)CoreInit.Container.Resolve(typeof(ContactTemplateViewModel));

				vm.Template = baseTemplate;

				try
				{
					await vm.InitAsync();
				}
				catch (Exception e)
				{
					// The error is reported and rethrown before BindingContext is reassigned, so
					// the page stays bound to the template.
					Crashes.TrackError(e);
					throw;
				}
				BindingContext = vm;

			}

			base.OnBindingContextChanged();
		}

	}
}
