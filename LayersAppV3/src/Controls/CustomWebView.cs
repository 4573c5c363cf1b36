using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A WebView subclass adding no members; construction just calls the base.
    /// </summary>
    public class CustomWebView : WebView
    {
        public CustomWebView() : base()
        {
        }
    }
}
