/*
 * Holds the points value and body text for a pop-up. Both are set through the base view model's
 * SetPropertyValue, like the other bound properties in these view models.
 */
using LayersAppV3.Core.Mvvm.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class PopUpViewModel : BaseViewModel
    {
        private int points;

        public int Points
        {
            get => points;
            set => SetPropertyValue(ref points, value);
        }
        private string _bodyText;
        public string BodyText
        {
            get => _bodyText;
            set => SetPropertyValue(ref _bodyText, value);
        }
    }
}
