/*
 * Shows one inventory transaction row whose colors follow the sign of a bindable Quantity. Setting
 * Quantity runs OnQuantityChanged, which recolors the MainFrame background, its border and
 * TextLabel. Those named elements come from the XAML that InitializeComponent loads.
 */
using LayersAppV3.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryTransactionRow : ContentView
    {
        public static readonly BindableProperty QuantityProperty =
            BindableProperty.Create("Quantity", typeof(int), typeof(InventoryTransactionRow), 0, propertyChanged: OnQuantityChanged);

        public int Quantity
        {
            get { return (int)GetValue(QuantityProperty); }
            set { SetValue(QuantityProperty, value); }
        }
        private static void OnQuantityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            InventoryTransactionRow row = (InventoryTransactionRow)bindable;
            int newQuantity = (int)newValue;

            // Zero counts as non-negative and gets the second color set. The callback runs only
            // when the value actually changes, so a row left at the default 0 keeps the colors set
            // in its XAML.
            if (newQuantity < 0)
            {
                row.MainFrame.BackgroundColor = Color.FromHex("#80EED4D4");
                row.MainFrame.Border.Color = Color.FromHex("#32C90000");
                row.TextLabel.TextColor = Color.FromHex("#FFC90000");
            } else
            {
                row.MainFrame.BackgroundColor = Color.FromHex("#80D4EED9");
                row.MainFrame.Border.Color = Color.FromHex("#3200AB00");
                row.TextLabel.TextColor = Color.FromHex("#FF00AB00");
            }
        }

        public InventoryTransactionRow()
		{
			InitializeComponent ();
		}
	}
}
