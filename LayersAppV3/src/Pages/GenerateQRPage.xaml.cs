using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    /// <summary>
    /// Class that contains Generate QR Page logic.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenerateQRPage : BasePage
    {
        /// <summary>
        /// Initializes a new instance of <see cref="GenerateQRPage"/>.
        /// </summary>
        public GenerateQRPage()
        {
            // Loads the compiled XAML; its Started, QRCode and ExpireTime bindings resolve only
            // once BindingContext is set.
            InitializeComponent();
        }
    }
}
