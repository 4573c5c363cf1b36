/*
 * Plays a template's video in a way that depends on the platform. On Android it renders an HTML5
 * video element inside a WebView, and on other platforms it uses the custom video view. A raw
 * BaseTemplate context is wrapped in a new VideoTemplateViewModel, which receives a SetSource
 * callback, so the view model decides when the source is loaded.
 */
using System;
using System.Net;
using LayersAppV3.Core.Theme;
using LayersAppV3.Core.ViewModels.Templates;
using LayersAppV3.Themes;
using LayersDTO.Templating;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.Templates
{
    public partial class VideoTemplate
    {
        /// <summary>
        /// Set only for Android, and it picks the WebView path in SetSource; every other platform
        /// uses videoView.
        /// </summary>
        private bool _android = false;

        public VideoTemplate()
        {
            InitializeComponent();
            SwipeInstructionAnimationSetup(LottieAnimation);
            switch (Xamarin.Forms.Device.RuntimePlatform) {
                case Xamarin.Forms.Device.iOS:
                    break;
                case Xamarin.Forms.Device.Android:
                    _android = true;
                    break;
            }
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext != null && BindingContext.GetType() == typeof(BaseTemplate))
            {
                var template = BindingContext as BaseTemplate;
                var vm = new VideoTemplateViewModel();
                vm.Template = template;
                
                BindingContext = vm;
                // The callback is attached after the rebinding, so SetSource's type check finds
                // the view model.
                vm.SetSource = () => SetSource();
            }
            base.OnBindingContextChanged();
        }

        private void SetSource()
        {
            // Does nothing while the context is not yet the view model.
            if (!(BindingContext is VideoTemplateViewModel vm)) return;
            // Matches the HTML page background to the current theme so the WebView blends in.
            var c = ThemeHelper.CurrentTheme == Core.Theme.Theme.DarkTheme ? Colors.BACKGROUND_DARK_THEME : Colors.BACKGROUND_LIGHT_THEME;
            // Any value containing "http" counts as remote, while null and all other values take
            // the resource-path branch.
            if (vm.Video != null && vm.Video.Contains("http"))
            {
                if(!_android) videoView.Source = new Controls.Video.FileVideoSource() {File = vm.Video};
                else {
                    var web = new Xamarin.Forms.HtmlWebViewSource();
                    // The URL is HTML-encoded so quotes or ampersands cannot break the src
                    // attribute.
                    web.Html = "<html><body style='background-color:"+c+";'><video width='400' style='object-fit:fit;width: 100%;height: 300px;' controls>\n" +
                               "  <source src='"+WebUtility.HtmlEncode(vm.Video)+"' type='video/mp4'></video></body></html>";
                    WebView.Source = (web);
                }
            }
            else
            {
                if(!_android) videoView.Source = new Controls.Video.ResourceVideoSource() {Path = vm.Video};
                else
                {
                    var web = new Xamarin.Forms.HtmlWebViewSource();
                    web.Html = "<html><body style='background-color:"+c+";'><video width='400' style='object-fit:fit;width: 100%;height: 300px;' controls>\n" +
                               "  <source src='file://"+WebUtility.HtmlEncode(vm.Video)+"' type='video/mp4'></video></body></html>";
                    WebView.Source = (web);
                }
            }
        }
    }
}
