using LayersAppV3.Core.Bindables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    /// <summary>
    /// A point of interest in the preview list of the layer detail page: picture, title, the
    /// icons of its templates and its category icon, all of ItemBindable.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoiCard : ContentView
    {
        public static readonly BindableProperty ItemBindableProperty =
            BindableProperty.Create(nameof(ItemBindable), typeof(PoiBindable), typeof(PoiCard), default(PoiBindable),
                propertyChanged: (b, o, n) => ((PoiCard)b).card.BindingContext = n);

        public PoiBindable ItemBindable
        {
            get => (PoiBindable)GetValue(ItemBindableProperty);
            set => SetValue(ItemBindableProperty, value);
        }

        public PoiCard()
        {
            InitializeComponent();
        }
    }
}
