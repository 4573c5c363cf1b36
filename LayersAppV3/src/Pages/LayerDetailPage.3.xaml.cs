/*
 * Loads this page's XAML at runtime, then binds the CachedImage named "image" to the image field.
 */
#pragma warning disable CS0612
using FFImageLoading.Forms;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayerDetailPage : BasePage
    {
        private void __InitComponentRuntime ()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::LayersAppV3.Pages.LayerDetailPage));

            // This lookup must come after LoadFromXaml, because the named element exists only once
            // the XAML has been loaded.
            image = this.FindByName<FFImageLoading.Forms.CachedImage>("image");
        }
    }
}
