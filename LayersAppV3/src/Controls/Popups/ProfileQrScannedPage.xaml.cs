using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls.Popups
{
    /// <summary>
    /// Shown after a company profile QR code was scanned: the company whose layers are now listed.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileQrScannedPage : PopUpBasePage
    {
        public ProfileQrScannedPage()
        {
            InitializeComponent();
        }

        public override async Task Dissapear()
        {
            await mainFrame.FadeTo(0, 250, Easing.SinIn);
        }
    }
}
