using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    /// <summary>
    /// The busy overlay laid over a page: a loading animation on the Busy style, shown only while
    /// IsBusy is true, so it blocks touches only then.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CYRITRABusyView : Grid
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(CYRITRABusyView), false,
                propertyChanged: (b, o, n) => ((CYRITRABusyView)b).IsVisible = (bool)n);

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public CYRITRABusyView()
        {
            InitializeComponent();
        }
    }
}
