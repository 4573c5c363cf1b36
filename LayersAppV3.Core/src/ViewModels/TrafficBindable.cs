/*
 * One selectable traffic option. Its status, label and colour are set once when it is created.
 * Selected is set through SetPropertyValue so the highlight can follow changes, and
 * SelectedCommand holds the handler to run when the option is chosen.
 */
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class TrafficBindable : BindableBase
    {
        public TrafficStatus Status { get; set; }

        public string Text { get; set; }
        public Color Color { get; set; }
        private bool selected;

        public bool Selected
        {
            get => selected;
            set => SetPropertyValue(ref selected, value);
        }
        public IDelegateCommand SelectedCommand { get; set; }
    }
}
