using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LayersAppV3.Core.ViewModels;
using LayersDTO;

namespace LayersAppV3.Core.Models.CollectionObjects
{
    /// <summary>
    /// The items and coins gained or spent in the AR scene, each shown for a few seconds. At most
    /// MaxShownItems show at once; the rest wait in a queue, and LimitReached tells the view that
    /// more are waiting.
    /// </summary>
    public class InventoryTransactionViewModel : BaseViewModel
    {
        private const int MaxShownItems = 3;
        private const int ShowMilliseconds = 3000;

        private readonly Queue<InventoryItem> _waiting = new Queue<InventoryItem>();
        private bool _limitReached;

        public ObservableCollection<InventoryItem> InventoryItems { get; } = new ObservableCollection<InventoryItem>();

        public bool LimitReached
        {
            get => _limitReached;
            set => SetPropertyValue(ref _limitReached, value);
        }

        public void AddItemToInventoryQueue(InventoryItem item)
        {
            if (InventoryItems.Count < MaxShownItems)
            {
                _ = Show(item);
                return;
            }

            _waiting.Enqueue(item);
            LimitReached = true;
        }

        private async Task Show(InventoryItem item)
        {
            InventoryItems.Add(item);
            await Task.Delay(ShowMilliseconds);
            InventoryItems.Remove(item);

            if (_waiting.Count == 0)
                return;

            var next = _waiting.Dequeue();
            LimitReached = _waiting.Count > 0;
            await Show(next);
        }
    }
}
