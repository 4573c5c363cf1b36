/*
 * Hosts the augmented-reality page, which listens for messages sent by Controls.ArView and
 * captures its binding context as the view model on first appearance.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Resources;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using LayersAppV3.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.AugmentedReality
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArPage : BasePage
    {
        private Core.ViewModels.AugmentedReality.ArViewModel _viewModel;

        public ArPage()
        {
            InitializeComponent();

            // Both subscriptions are tied to this page and accept only Controls.ArView senders
            // with a matching string or bool payload.
            MessagingCenter.Subscribe<Controls.ArView, string>(this, "InformationLabel", UpdateLabel);
            MessagingCenter.Subscribe<Controls.ArView, bool>(this, "InformationLabelVisible", UpdateLabelVisibility);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The view model is captured once, so later appearances keep the first instance even
            // if BindingContext changes.
            if (_viewModel != null)
            {
                return;
            }

            // A BindingContext of another type throws here; a null one leaves the field null, so
            // capture is retried on the next appearance.
            _viewModel = (Core.ViewModels.AugmentedReality.ArViewModel)BindingContext;
        }

        private void UpdateLabelVisibility(Controls.ArView arg1, bool visible)
        {
        }

        private void UpdateLabel(Controls.ArView arg1, string label)
        {
        }
    }
}
