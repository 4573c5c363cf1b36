/*
 * Shows the log book entries of one layer. Each time the page appears, the list is cleared,
 * refilled from the logic layer, and then the layer's entries are marked as seen.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.ViewModels.Templates;

using LayersDTO;

using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    public class LogBookViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly ILogBookLogic _logBookLogic;

        public ObservableRangeCollection<ArLogBookTemplateViewModel> LogBookItems { get; set; }

        public Layer Layer { get; set; }

        #endregion

        #region Constructor

        public LogBookViewModel(ILogBookLogic logBookLogic)
        {
            _logBookLogic = logBookLogic;
            InitProperties();
            InitCommand();
        }

        #endregion

        #region Override Method

        public override async Task OnAppearing()
        {
            if (Layer == null)
                await this.Navigation.PopModalAsync();

            IsBusy = true;
            // Cleared first so that repeated appearances do not duplicate entries.
            LogBookItems.Clear();
            var logbookEnities = await _logBookLogic.LogBookForLayer(Layer);
            // Adds all fetched entries and raises an Add notification.
            LogBookItems.AddRange(logbookEnities, NotifyCollectionChangedAction.Add);

            // Runs after the entries are fetched, so the list shown reflects the state before this
            // update.
            await _logBookLogic.LogBookUpdateSeen(Layer);
            IsBusy = false;
        }
        #endregion

        #region Commands

        private void InitProperties()
        {
            LogBookItems = new ObservableRangeCollection<ArLogBookTemplateViewModel>();
        }

        private void InitCommand()
        {
        }

        #endregion
    }
}
