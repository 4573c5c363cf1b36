/*
 * Shows a map above a scroll view that normally fills a fifth of the page height and can be
 * toggled to full height.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalRoutes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePersonalRoutePage : BasePage
    {
        /// <summary>
        /// True while expanded; size changes then keep the full height.
        /// </summary>
        bool _enlarge = false;
        bool _boundsSet = false;

        public CreatePersonalRoutePage()
        {
            InitializeComponent();

            TheMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(52.439217, 5.727817),
                    Distance.FromKilometers(150)), true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (!_enlarge)
            {
                scrollView.HeightRequest = (Bounds.Height * 0.2);
            }
        }

        private void ScrollView_OnScrolled(object sender, ScrolledEventArgs e)
        {
        }

        private void EnlargeClicked(object sender, EventArgs e)
        {
            _enlarge = !_enlarge;
            // For example, an 800-unit-tall page toggles between 160 and 800.
            scrollView.HeightRequest = _enlarge ? Bounds.Height : Bounds.Height * 0.2;
        }
    }
}
