using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views.PersonalPoi
{
    /// <summary>
    /// Carousel card of an unread personal message (a PoiBindable); tapping it opens the message.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewMessagePoiFrame : ContentView
    {
        public NewMessagePoiFrame()
        {
            InitializeComponent();
        }
    }
}
