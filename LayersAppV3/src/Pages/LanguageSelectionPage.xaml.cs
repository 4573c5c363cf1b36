/*
 * Code-behind for a modally shown page: one tap handler closes it, and another gives focus to the
 * language picker declared in XAML.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    public partial class LanguageSelectionPage : BasePage
    {
        public LanguageSelectionPage()
        {
            InitializeComponent();
        }

        private void Handle_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void Handle_LanguageTap(object sender, EventArgs e)
        {
            // Focusing a Picker opens its list of choices.
            languagePicker.Focus();
        }
    }
}
