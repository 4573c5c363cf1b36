using System;
using LayersAppV3.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// Help for the AR scan: by ArHelpType either a "need help?" button, the help texts, or the
    /// scan progress (Progress, 0 to 1). Tapping the button or closing the texts sets ArHelpType,
    /// which is bound TwoWay.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArHelpControls : ContentView
    {
        public static readonly BindableProperty ArHelpTypeProperty =
            BindableProperty.Create(nameof(ArHelpType), typeof(ArHelp), typeof(ArHelpControls), ArHelp.Hide, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((ArHelpControls)b).ApplyArHelpType((ArHelp)n));

        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(float), typeof(ArHelpControls), 0f,
                propertyChanged: (b, o, n) => ((ArHelpControls)b).progressBar.Progress = (float)n);

        public ArHelp ArHelpType
        {
            get => (ArHelp)GetValue(ArHelpTypeProperty);
            set => SetValue(ArHelpTypeProperty, value);
        }

        public float Progress
        {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public ArHelpControls()
        {
            InitializeComponent();
        }

        private void ApplyArHelpType(ArHelp value)
        {
            helpButton.IsVisible = value == ArHelp.ShowButton;
            moreInfo.IsVisible = value == ArHelp.ShowMoreInfo;
            progressPanel.IsVisible = value == ArHelp.ShowProgress;
        }

        private void HelpButton_Tapped(object sender, EventArgs e) => ArHelpType = ArHelp.ShowMoreInfo;

        private void CloseInfo_Clicked(object sender, EventArgs e) => ArHelpType = ArHelp.ShowButton;
    }
}
