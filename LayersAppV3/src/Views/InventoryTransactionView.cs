/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
namespace LayersAppV3.Views {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class InventoryTransactionView : global::Xamarin.Forms.ContentView {
        public InventoryTransactionView() {
            // Builds the view's controls from its paired XAML before the view is used.
            InitializeComponent();
        }
    }
}
