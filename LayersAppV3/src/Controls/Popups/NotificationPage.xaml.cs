/*
 * Shows a notification banner that springs down from one frame height above its resting spot,
 * stays five seconds, then asks the popup service to hide it. The first real size allocation
 * stores the resting bounds, and the appearing and disappearing animations reuse them. Taps,
 * swipes, pinches and pans all close the popup, and one tap handler also leaves any open modal and
 * sends a message.
 */
using LayersAppV3.Core.Mvvm.Interfaces;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : PopUpBasePage
    {
        Rectangle _boundsOfFrame;
        bool _boundsSet;
        public NotificationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every size change; widths below 1 are skipped because the frame has no real
        /// bounds yet, and later sizes are skipped once the bounds are stored. On the first real
        /// size, stores the resting bounds and parks the frame one height above them, e.g. Y
        /// 8 and height 80 give Y -72.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if ((width < 1) || _boundsSet)
            {
                return;
            }
            _boundsOfFrame = mainFrame.Bounds;
            _boundsSet = true;
            mainFrame.Layout(new Rectangle(_boundsOfFrame.X, _boundsOfFrame.Y - _boundsOfFrame.Height, _boundsOfFrame.Width, _boundsOfFrame.Height));
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Parks the frame above its rest again before each slide-in, because layout passes can
            // move it back to its resting bounds.
            mainFrame.Layout(new Rectangle(_boundsOfFrame.X, _boundsOfFrame.Y - _boundsOfFrame.Height, _boundsOfFrame.Width, _boundsOfFrame.Height));
            // Shows the frame only once it is parked above, so it slides into view instead of
            // flashing at rest.
            mainFrame.Opacity = 1;
            await mainFrame.LayoutTo(_boundsOfFrame, 450, Easing.SpringOut);
            // The five-second wait starts only after the 450 ms slide-in finishes.
            await Task.Delay(5000);
            await DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }

        /// <summary>
        /// Completes once the frame is back at the parked position, one height above its rest.
        /// </summary>
        public override async Task Dissapear()
        {
            await mainFrame.LayoutTo(new Rectangle(_boundsOfFrame.X, _boundsOfFrame.Y - _boundsOfFrame.Height, _boundsOfFrame.Width, _boundsOfFrame.Height), 300, Easing.SpringIn);
        }

        void GoToNavigation(System.Object sender, System.EventArgs e)
        {
            // Pops the top modal first, so the tab message acts on the page underneath it; the pop
            // is not awaited.
            if (Navigation.ModalStack.Any())
                Navigation.PopModalAsync();

            MessagingCenter.Send(this, "SecondTabMessage");
            DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }
        void HidePopUp(System.Object sender, System.EventArgs e)
        {
            DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }
        void SwipeHide(object sender, SwipedEventArgs e)
        {
            DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }
        /// <summary>
        /// Pinch and pan events fire on every gesture update, so hiding starts on the first one.
        /// </summary>
        void PinchHide(object sender, PinchGestureUpdatedEventArgs e)
        {
            DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }
        void PanHide(object sender, PanUpdatedEventArgs e)
        {
            DependencyService.Get<IPopUpPageService>().HidePopUpPage();
        }

    }
}
