using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views.PersonalPoi
{
    /// <summary>
    /// Carousel card of a personal message the user sent (a PoiBindable); tapping it opens the message.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SentMessagePoiFrame : ContentView
    {
        public SentMessagePoiFrame()
        {
            InitializeComponent();
        }
    }
}
