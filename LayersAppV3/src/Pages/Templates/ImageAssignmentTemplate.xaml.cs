/*
 * Swaps a BaseTemplate binding context for an initialized ImageAssignmentTemplateViewModel, and on
 * iOS lets the page draw outside the safe area.
 */
using LayersAppV3.Core.ViewModels.Templates;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using LayersDTO.Templating;
using LayersAppV3.Core.Init;
using LayersAppV3.Core;

namespace LayersAppV3.Pages.Templates
{
	public partial class ImageAssignmentTemplate : BaseTemplatePage
	{
		public ImageAssignmentTemplate()
		{
			InitializeComponent();
			SwipeInstructionAnimationSetup(LottieAnimation);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// With the safe area off, content extends under the status bar and notch regions; this
			// runs again on every appearance.
			On<iOS>().SetUseSafeArea(false);
		}

		protected override async void OnBindingContextChanged()
		{
			if (BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
			{
				BaseTemplate template = BindingContext as BaseTemplate;
				var vm = (ImageAssignmentTemplateViewModel)CoreInit.Container.Resolve(typeof(ImageAssignmentTemplateViewModel));

				vm.Template = template;

				try
				{
					await vm.InitAsync();
				}
				catch (Exception e)
				{
					Crashes.TrackError(e);
					throw;
				}

				// Set only after InitAsync succeeds, so the view never binds a half-initialized
				// view model; this reassignment re-enters the method, which then falls through to
				// the base.
				BindingContext = vm;
			}

			base.OnBindingContextChanged();
		}

		private async Task StartAnimation()
		{
		}

		public void Handle_Clicked(object sender, EventArgs e)
		{
			
		}

		private void EndedAnimation(ImageAssignmentTemplateViewModel obj)
		{
		}
	}
}
