/*
 * A Grid-based toggle that cross-fades three child views between an inactive look and an active
 * look. The IsActive bindable property holds the state, and its change callback runs
 * ApplyIsActive, so both bindings and the Pressed handler lead to the same fades. Pressed flips
 * the state and reports it, with the install id, to App Center analytics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using LayersAppV3.Core.Init;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnimatedButtonControl : Grid
    {
        /// <summary>
        /// Defaults to false, so the control starts in the inactive look; the binding mode is
        /// OneWay.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(AnimatedButtonControl), false,
                propertyChanged: OnIsActiveChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Fade duration in milliseconds, passed to every FadeTo call.
        /// </summary>
        private const uint Speed = 400;


        public bool IsActive
        {
            get { return (bool)this.GetValue(IsActiveProperty); }
            set { this.SetValue(IsActiveProperty, value); }
        }

        async void Pressed(object sender, EventArgs e)
        {
            // Assigning the property raises OnIsActiveChanged, which starts the same fades through
            // ApplyIsActive as the block below.
            IsActive = !IsActive;

            Analytics.TrackEvent("Follow route pressed", new Dictionary<string, string>
            {
                {"IsActive", IsActive.ToString() },
                {"DeviceId", CoreInit.InstallId }
            });

            // Active look: the unactive box and plain arrow fade out while the active arrow fades
            // in, all three in parallel over Speed.
            if (IsActive)
            {
                await Task.WhenAll(
                        unActiveBox.FadeTo(0, Speed),
                        locationArrow.FadeTo(0, Speed),
                        locationArrowActive.FadeTo(1, Speed));
            }
            else
            {
                await Task.WhenAll(
                        unActiveBox.FadeTo(1, Speed),
                        locationArrow.FadeTo(1, Speed),
                        locationArrowActive.FadeTo(0, Speed));
            }
        }

        public AnimatedButtonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An async void method cannot pass exceptions to a caller, so failures are caught here and
        /// recorded with App Center Crashes.
        /// </summary>
        private static async void OnIsActiveChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var control = (AnimatedButtonControl)bindable;
                bool value = (bool) newValue;

                await control.ApplyIsActive(value);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Awaits the three fades together and finishes when the slowest one completes; only
        /// opacity changes.
        /// </summary>
        private async Task ApplyIsActive(bool value)
        {
            if (value)
            {
                await Task.WhenAll(
                        unActiveBox.FadeTo(0, Speed),
                        locationArrow.FadeTo(0, Speed),
                        locationArrowActive.FadeTo(1, Speed));
            }
            else
            {
                await Task.WhenAll(
                        unActiveBox.FadeTo(1, Speed),
                        locationArrow.FadeTo(1, Speed),
                        locationArrowActive.FadeTo(0, Speed));
            }
        }
    }
}
