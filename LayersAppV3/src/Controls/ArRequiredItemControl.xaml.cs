/*
 * Shows a popup about a required object that has not all been found yet. Setting RequiredObject
 * drives the view: the static change handler shows or hides the Fade popup, fills the image and
 * text, and picks translated hint and button texts from FindOtherItemsInThisPoi. The button
 * handler reads the same flag and either clears RequiredObject, which hides the popup through that
 * handler, or closes the modal page.
 */
using System;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Models;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArRequiredItemControl: ContentView
    {
        public static readonly BindableProperty RequiredObjectProperty = BindableProperty.Create(
            "RequiredObject",
            typeof(RequiredObject),
            typeof(ArRequiredItemControl),
            default(RequiredObject),
            BindingMode.OneWay,
            propertyChanged: OnRequiredObjectChanged);

        private readonly ITranslator _translator;
        
        public RequiredObject RequiredObject
        {
            get => (RequiredObject) GetValue(RequiredObjectProperty);
            set => SetValue(RequiredObjectProperty, value);
        }

        public ArRequiredItemControl()
        {
            // The translator comes from CoreInit.Container, so that container must be able to
            // resolve ITranslator before this control is created.
            _translator = CoreInit.Container.Resolve<ITranslator>();
            InitializeComponent();
        }

        private static void OnRequiredObjectChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ArRequiredItemControl) bindable;
            // A null value hides the popup and returns early, leaving the previous image and texts
            // as they were.
            control.Fade.IsPopupVisible = newValue != null;

            if (newValue == null)
                return;

            var ro = (RequiredObject) newValue;
            control.ItemImage.Source = ro.ImageUrl;
            // For example, Name "Key" with QuantityNotFoundYet 2 gives " 'Key' x2".
            control.ItemText.Text = $" '{ro.Name}' x{ro.QuantityNotFoundYet}";

            if (ro.FindOtherItemsInThisPoi)
            {
                control.WhereToFindLabel.Text = control._translator.Get("ArRequiredItemLookAround");
                control.ButtonText.Text = control._translator.Get("ArRequiredItemKeepLooking");
            }
            else
            {
                control.WhereToFindLabel.Text = control._translator.Get("ArRequiredItemItsNotHere");
                control.ButtonText.Text = control._translator.Get("ArRequiredItemBackToMap");
            }
        }

        private void ButtonPressed(object sender, EventArgs e)
        {
            if (RequiredObject == null)
                return;

            if (RequiredObject.FindOtherItemsInThisPoi)
            {
                // Setting null runs OnRequiredObjectChanged, which hides the popup so looking can
                // go on.
                RequiredObject = null;
            }
            else
            {
                // When the item is not at this place, the button closes the current modal page,
                // which matches the back-to-map text set above.
                Navigation.PopModalAsync();
            }
        }
    }
}
