/*
 * Displays one point of interest inside an AbsoluteLayout whose child elements come from the XAML
 * part of this class. Bindable properties toggle or reposition those named elements: the underline
 * mode places a line inside a two-column grid, the navigate flag shows the navigate button, and
 * the bound POI decides whether the open button appears. The two tap handlers pass the current Poi
 * to whichever command is bound. The constructor copies the app's PrimaryColor resource onto the
 * underline circle's stroke.
 */
using System;
using System.Linq;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PoiFrame : AbsoluteLayout
	{
		#region Binding Properties
		public static readonly BindableProperty UnderLineProperty = BindableProperty.Create(
			propertyName: "UnderLine",
			returnType: typeof(string),
			declaringType: typeof(PoiFrame),
			defaultValue: default,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: UnderLineChanged);

		public string UnderLine
		{
			get { return (string)GetValue(UnderLineProperty); }
			set { SetValue(UnderLineProperty, value); }
		}

		private static void UnderLineChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var currentValue = (string)newValue;
			var newLine = (PoiFrame)bindable;

			// Any value other than exactly "None", including null, keeps the bottom container
			// visible.
			newLine.BottomLineContainer.IsVisible = currentValue != "None";

			if (!newLine.BottomLineContainer.IsVisible) 
				return;

			// Reads shared view-model state. The count is checked only when UnderLine changes, so
			// later changes to the POI list are not reflected here.
			newLine.UnderLineElement.IsVisible = CoreInit.LayersViewModelInstance.MapControlModel.PoiBindables.Count > 1;

			// "Right" gives column 1 with span 1, "Left" gives column 0 with span 1, and "Full"
			// gives column 0 with span 2. Any other string keeps the previous placement.
			switch (currentValue)
			{
				case "Right":
					Grid.SetColumnSpan(newLine.UnderLineElement, 1);
					Grid.SetColumn(newLine.UnderLineElement, 1);
					break;
				case "Left":
					Grid.SetColumnSpan(newLine.UnderLineElement, 1);
					Grid.SetColumn(newLine.UnderLineElement, 0);
					break;
				case "Full":
					Grid.SetColumnSpan(newLine.UnderLineElement, 2);
					Grid.SetColumn(newLine.UnderLineElement, 0);
					break;
			}
		}

		public static readonly BindableProperty NavigateEnabledProperty = BindableProperty.Create(
			propertyName: "NavigateEnabled",
			returnType: typeof(bool),
			declaringType: typeof(PoiFrame),
			defaultValue: default(bool),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: NavigateChanged);

		public bool NavigateEnabled
		{
			get { return (bool)GetValue(NavigateEnabledProperty); }
			set { SetValue(NavigateEnabledProperty, value); }
		}

		private static void NavigateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var currentValue = (bool)newValue;
			var poiControl = (PoiFrame)bindable;

			// Xamarin does not raise this callback for the default false, so the button keeps its
			// XAML visibility until the value actually changes.
			poiControl.NavigateButton.IsVisible = currentValue;
		}

		public static readonly BindableProperty NavigateCommandProperty = BindableProperty.Create(
			propertyName: "NavigateCommand",
			returnType: typeof(Command<PoiBindable>),
			declaringType: typeof(PoiFrame),
			defaultValue: default(Command<PoiBindable>),
			defaultBindingMode: BindingMode.TwoWay);

		public Command<PoiBindable> NavigateCommand
		{
			get { return (Command<PoiBindable>)GetValue(NavigateCommandProperty); }
			set { SetValue(NavigateCommandProperty, value); }
		}

		private void Navigate_Tapped(object sender, EventArgs e)
		{
			// Does nothing when no command is bound. Poi may still be null when it is passed.
			NavigateCommand?.Execute(Poi);
		}

		public static readonly BindableProperty PoiProperty = BindableProperty.Create(
			propertyName: "Poi",
			returnType: typeof(PoiBindable),
			declaringType: typeof(PoiFrame),
			defaultValue: default(PoiBindable),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: OnPoiChanged);

		public PoiBindable Poi
		{
			get { return (PoiBindable)GetValue(PoiProperty); }
			set { SetValue(PoiProperty, value); }
		}

		private static void OnPoiChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var poiControl = (PoiFrame)bindable;

			// The button is shown when TemplateCount is positive or Templates has any item. With a
			// null Templates and a zero count it is hidden. A null Poi leaves the current
			// visibility unchanged.
			if (newValue is PoiBindable poi)
				poiControl.OpenButton.IsVisible = poi.TemplateCount > 0 || poi.Templates?.Any() == true;
		}

		public static readonly BindableProperty OpenPoiCommandProperty = BindableProperty.Create(
			propertyName: "OpenPoiCommand",
			returnType: typeof(IAsyncDelegateCommand<PoiBindable>),
			declaringType: typeof(PoiFrame),
			defaultBindingMode: BindingMode.TwoWay);

		public IAsyncDelegateCommand<PoiBindable> OpenPoiCommand
		{
			get { return (IAsyncDelegateCommand<PoiBindable>)GetValue(OpenPoiCommandProperty); }
			set { SetValue(OpenPoiCommandProperty, value); }
		}

		private void OpenPoi_Tapped(object sender, EventArgs e) => OpenPoiCommand?.Execute(Poi);

		#endregion

		public PoiFrame()
		{
			InitializeComponent();

			// If the resource is missing or is not a Color, the stroke defined in XAML stays as it
			// is.
			if (Application.Current.Resources.TryGetValue("PrimaryColor", out var primaryColor) &&
				primaryColor is Color newColor)
				UnderLineCircle.Stroke = new SolidColorBrush(newColor);
		}
	}
}
