using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls.Popups
{
    /// <summary>
    /// Asks once whether points of interest should open by themselves when the user reaches them;
    /// the view model stores the answer and hides the popup.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutomaticOpenRequestPage : PopUpBasePage
    {
        public AutomaticOpenRequestPage()
        {
            InitializeComponent();
        }

        public override async Task Dissapear()
        {
            await mainFrame.FadeTo(0, 250, Easing.SinIn);
        }
    }
}
