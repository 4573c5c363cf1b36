using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.AugmentedReality
{
    /// <summary>
    /// The logbook of an AR game layer: the entries the player collected, new ones marked.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogBookPage : BasePage
    {
        public LogBookPage()
        {
            InitializeComponent();
        }
    }
}
