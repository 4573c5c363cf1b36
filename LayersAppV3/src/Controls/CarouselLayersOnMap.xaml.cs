using System.Threading.Tasks;
using System.Windows.Input;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// The horizontal carousel of found layers over the map (items are LayerRowOnMap), shown while
    /// IsActive is true, that is while no layer is opened on the map. CarouselIndexLayer follows
    /// the centred layer both ways.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselLayersOnMap : ContentView
    {
        public static readonly BindableProperty CarouselIndexLayerProperty =
            BindableProperty.Create(nameof(CarouselIndexLayer), typeof(int), typeof(CarouselLayersOnMap), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselLayersOnMap)b).ScrollToLayer((int)n));

        public static readonly BindableProperty DownloadCommandProperty =
            BindableProperty.Create(nameof(DownloadCommand), typeof(ICommand), typeof(CarouselLayersOnMap), default(ICommand));

        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(CarouselLayersOnMap), true, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselLayersOnMap)b).ApplyIsActive((bool)n));

        public int CarouselIndexLayer
        {
            get => (int)GetValue(CarouselIndexLayerProperty);
            set => SetValue(CarouselIndexLayerProperty, value);
        }

        public ICommand DownloadCommand
        {
            get => (ICommand)GetValue(DownloadCommandProperty);
            set => SetValue(DownloadCommandProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public CarouselLayersOnMap()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The layers view model scrolls the carousel through this hook when a layer is opened
            // from its detail page.
            if (BindingContext is LayersViewModel viewModel && viewModel.MapControlModel != null)
                viewModel.MapControlModel.LayerScrollTo = index =>
                {
                    ScrollToLayer(index);
                    return Task.CompletedTask;
                };
        }

        /// <summary>
        /// While a layer is opened on the map, only that layer's name shows; tapping it (the
        /// page's gesture on this control) brings the carousel back.
        /// </summary>
        private void ApplyIsActive(bool value)
        {
            collectionView.IsVisible = value;
            activeLayerFrame.IsVisible = !value;
        }

        private void ScrollToLayer(int index)
        {
            if (index >= 0)
                collectionView.ScrollTo(index, position: ScrollToPosition.Center, animate: true);
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (e.CenterItemIndex >= 0 && e.CenterItemIndex != CarouselIndexLayer)
                CarouselIndexLayer = e.CenterItemIndex;
        }
    }
}
