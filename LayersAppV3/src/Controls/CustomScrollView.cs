/*
 * Adds two bindable settings, Bounces and InsetAdjustment, to a scroll view; each is backed by a
 * static BindableProperty and exposed through a plain wrapper property, and the class does nothing
 * else with them.
 */
using LayersAppV3.Core.Utilities;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    public class CustomScrollView : ScrollView
    {
        #region BindableProperties

        /// <summary>
        /// Defaults to true and binds OneWay, so the control reads the bound value but never writes
        /// it back.
        /// </summary>
        public static readonly BindableProperty BouncesProperty = BindableProperty.Create(
            propertyName: "Bounces",
            returnType: typeof(bool),
            declaringType: typeof(CustomScrollView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Defaults to ScrollViewInsetAdjustment.Never and binds OneWay, like Bounces.
        /// </summary>
        public static readonly BindableProperty InsetAdjustmentProperty = BindableProperty.Create(
            propertyName: "InsetAdjustment",
            returnType: typeof(ScrollViewInsetAdjustment),
            declaringType: typeof(CustomScrollView),
            defaultValue: ScrollViewInsetAdjustment.Never,
            defaultBindingMode: BindingMode.OneWay);
        #endregion

        #region Public Properties

        public bool Bounces
        {
            get => (bool)GetValue(BouncesProperty);
            set => SetValue(BouncesProperty, value);
        }
        public ScrollViewInsetAdjustment InsetAdjustment
        {
            get => (ScrollViewInsetAdjustment)GetValue(InsetAdjustmentProperty);
            set => SetValue(InsetAdjustmentProperty, value);
        }

        #endregion

        public CustomScrollView()
            : base()
        {
        }
    }
}
