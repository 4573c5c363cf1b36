/*
 * Shows a popover whose frame springs up from one height below its resting bounds. It stores those
 * bounds on the first real size allocation and slides back down to that spot in Dissapear. A tap
 * closes it through the popup service.
 */
using LayersAppV3.Core.Mvvm.Interfaces;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls.Popups
{
    public partial class PopOverPage : PopUpBasePage
    {
        Rectangle _boundsOfFrame;
        bool _boundsSet;
        public PopOverPage()
        {
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if ((width < 1) || _boundsSet)
            {
                return;
            }
            _boundsOfFrame = mainFrame.Bounds;
            _boundsSet = true;
            // Parks the frame below its rest, e.g. Y 400 and height 200 give Y 600.
            mainFrame.Layout(new Rectangle(_boundsOfFrame.X, _boundsOfFrame.Y + _boundsOfFrame.Height, _boundsOfFrame.Width, _boundsOfFrame.Height));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The slide-in is not awaited, so OnAppearing returns before it ends.
            mainFrame.LayoutTo(_boundsOfFrame, 450, Easing.SpringOut);
        }

        public override async Task Dissapear()
        {
            await mainFrame.LayoutTo(new Rectangle(_boundsOfFrame.X, _boundsOfFrame.Y + _boundsOfFrame.Height, _boundsOfFrame.Width, _boundsOfFrame.Height), 300, Easing.SpringIn);
        }
    }
}
