/*
 * Sets up the settings page with two switches held at fixed states, one kept off and one kept on,
 * so any toggle by the user is undone at once. Tapping the display-mode row focuses the picker,
 * which opens its list.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Pages/SettingsPage.xaml")]
    public partial class SettingsPage : BasePage
    {
        public SettingsPage()
        {
            InitializeComponent();



            falseSwitchLocationAlways.IsToggled = false;
            falseSwitchLocationAlways.Toggled += (sender, e) =>
            {
                // Resetting IsToggled raises Toggled again; that second call finds the switch
                // already off and stops, so there is no endless loop.
                if (falseSwitchLocationAlways.IsToggled)
                    falseSwitchLocationAlways.IsToggled = false;
            };

            trueSwitchLocationAlways.IsToggled = true;
            trueSwitchLocationAlways.Toggled += (sender, e) =>
            {
                if (!trueSwitchLocationAlways.IsToggled)
                    trueSwitchLocationAlways.IsToggled = true;
            };
        }

        private void DisplayModeTapped(object sender, EventArgs e)
        {
            // The row tap handler hands the interaction to the picker.
            picker.Focus();
        }
    }
}
