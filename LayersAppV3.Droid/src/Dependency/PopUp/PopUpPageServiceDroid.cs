/*
 * Shows a Xamarin.Forms popup page inside a full-screen, non-cancelable Android dialog.
 * InitPopUpPage sizes the page to the main page, gets or creates its native view and builds a
 * dialog with a transparent, undimmed background. ShowPopUpPage first builds a default PopOverPage
 * if nothing was initialized, and HidePopUpPage awaits the page's disappear step before hiding.
 * The dialog and page live in fields, so one instance handles one popup at a time.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using LayersAppV3.Controls.Popups;
using LayersAppV3.Core.Mvvm.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LayersAppV3.Droid.Dependency.PopUp
{
	public class PopUpPageServiceDroid : IPopUpPageService
	{
		private global::Android.Views.View _nativeView;
		private Dialog _dialog;
		private PopUpBasePage _page;
		private bool _isInitialized;

		public void InitPopUpPage(Page page)
		{
			// Only subclasses get through. A null page or an exact PopUpBasePage is ignored and
			// leaves the service uninitialized, and the cast below throws for any other page type.
			if (page != null && page.GetType() != typeof(PopUpBasePage))
			{
                _page = (PopUpBasePage)page;
                // The parent and an explicit layout give the page the main page's size before it
                // is rendered outside normal navigation.
                page.Parent = Xamarin.Forms.Application.Current.MainPage;
				page.Layout(new Rectangle(0, 0, Xamarin.Forms.Application.Current.MainPage.Width, Xamarin.Forms.Application.Current.MainPage.Height));

				var nativeView = page.GetOrCreateRenderer();
				_nativeView = nativeView.View;

				_dialog = new Dialog(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
				_dialog.RequestWindowFeature(1);
				_dialog.SetCancelable(false);
				_dialog.SetContentView(_nativeView);

				var window = _dialog.Window;
				window.SetLayout(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.MatchParent);

				window.ClearFlags(global::Android.Views.WindowManagerFlags.DimBehind);
				window.SetBackgroundDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent));

				_isInitialized = true;
			}
		}

		public void ShowPopUpPage()
		{
			if (!_isInitialized)
			{
				_page = new PopOverPage();
				InitPopUpPage(_page);
			}

			_dialog.Show();
		}

		public async Task HidePopUpPage()
		{
            if(_page != null)
                await _page.Dissapear();
            
			// Hide keeps the dialog, so the next ShowPopUpPage shows the same dialog again.
			_dialog.Hide();
		}
	}

	internal static class PlatformExtension
	{
		/// <summary>
		/// Returns the element's existing renderer, or creates one on the current activity and
		/// attaches it so later calls reuse it.
		/// </summary>
		public static IVisualElementRenderer GetOrCreateRenderer(this VisualElement bindable)
		{
			var renderer = global::Xamarin.Forms.Platform.Android.Platform.GetRenderer(bindable);
			if (renderer == null)
			{
				renderer = global::Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(bindable, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
				global::Xamarin.Forms.Platform.Android.Platform.SetRenderer(bindable, renderer);
			}

			return renderer;
		}
	}
}
