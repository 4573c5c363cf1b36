/*
 * Edits search filters on a modal page and reports them through CompletionSource. Init loads an
 * existing LayerSearchModel into the range, the route-length sliders, the categories and the tags.
 * Saving builds a new FilterOptions, closing without saving gives null, and the back button gives
 * the FilterOptions property. The sliders use 51 for no route-length limit, which is mapped to and
 * from 99999 in the model; a Range above 50 counts as unlimited.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersDTO;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class FilterViewModel : BaseViewModel
    {
        private readonly IDialogs _dialogs;
        private float _lowerRouteLength = 0;
        private float _upperRouteLength = 0;
        private int _range;
        private bool _unlimited;

        public float LowerRouteLength
        {
            get => _lowerRouteLength;
            set => SetPropertyValue(ref _lowerRouteLength, value);
        }

        public float UpperRouteLength
        {
            get => _upperRouteLength;
            set => SetPropertyValue(ref _upperRouteLength, value);
        }

        public FilterOptions FilterOptions { get; set; }

        public int Range
        {
            get => _range;
            set
            {
                // Unlimited is updated before the range itself. For example, 51 or Reset's 99999
                // gives true, and 50 gives false.
                Unlimited = value > 50;
                SetPropertyValue(ref _range, value);
            }
        }

        public bool Unlimited
        {
            get => _unlimited;
            set => SetPropertyValue(ref _unlimited, value);
        }

        public ICommand ResetCommand
            => new Command(Reset);

        public ICommand CloseSaveCommand
            => new Command(async () => await SaveAndClose());

        public ICommand CloseDontSaveCommand
            => new Command(async () => await DontSaveAndCloseAsync());

        public List<CategoryBindable> Categories { get; set; }

        /// <summary>
        /// The first entry is the "+" placeholder (Text null) that opens the tag page; the tag page
        /// keeps it first and adds and removes the chosen tags after it.
        /// </summary>
        public ObservableRangeCollection<TagBindable> Tags { get; set; }

        public TaskCompletionSource<FilterOptions> CompletionSource { get; internal set; }

        public FilterViewModel(ITranslator translator, IDialogs dialogs)
        {
            _dialogs = dialogs;
            Tags = new ObservableRangeCollection<TagBindable> { new TagBindable { TagTappedCommand = new Command(async () => await OpenTagsAsync()) } };
            Categories = CategoryListHelper.GetCategoryList(translator);

            foreach (var c in Categories)
                c.PressedCommand = new Command<CategoryBindable>(bindable => Task.Run(() => Pressed(bindable)));
        }

        public void Init(LayerSearchModel currentModel = null)
        {
            if (currentModel == null) return;

            Range = currentModel.Range;
            // For example, a model with MinimumRouteLength 99999 shows 51 and one with null shows
            // 0; the upper bound shows 51 for both 99999 and null.
            LowerRouteLength = currentModel.MinimumRouteLength == 99999 ? 51 : currentModel.MinimumRouteLength.GetValueOrDefault();
            UpperRouteLength = currentModel.MaximumRouteLength == 99999 ? 51 : currentModel.MaximumRouteLength ?? 51;

            // Categories in the model are matched by value against the list built in the
            // constructor, and each match is marked selected.
            if (currentModel.Categories != null)
                foreach (var cat in currentModel.Categories)
                    Categories.FirstOrDefault(c => c.PoiAndLayerCategory == cat).Selected = true;

            // Tags are appended after the placeholder, so it stays first.
            if (currentModel.Tags != null)
                Tags.AddRange(currentModel.Tags.Select(t => new TagBindable { Text = t }));
        }

        private void Reset()
        {
            Range = 99999;
            Categories.ForEach(c => c.Selected = false);
            // Keeps only the first entry, the placeholder, and drops every chosen tag.
            Tags.ReplaceRange(Tags.Take(1));
            LowerRouteLength = 0;
            UpperRouteLength = 51;
        }

        /// <summary>
        /// Counts filter groups, not items, so the result is between 0 and 4. For example, two
        /// categories and Range 20 give 2, while Range 51 adds nothing.
        /// </summary>
        private int CountFilters()
        {
            int count = 0;

            if (Categories.Any(c => c.Selected)) count++;
            if (Tags.Count > 1) count++;
            if (Range < 51) count++;
            if (UpperRouteLength < 51 || LowerRouteLength > 0) count++;

            return count;
        }

        private void Pressed(CategoryBindable cat)
        {
            cat.Selected = !cat.Selected;
            DependencyService.Get<IHapticFeedBack>().VibrateLight();
        }

        private async Task OpenTagsAsync()
        {
            var tagvm = await CoreInit.Container.ResolveAsync<TagSelectViewModel>();
            try
            {
                // The tag page works on Tags itself, so its choice shows here when it closes.
                await tagvm.Init(Tags);
            }
            catch (LogicException e)
            {
                // Offline the tags cannot be fetched, and the tag page is not opened.
                await _dialogs.ShowDialog(e.Title, e.Message);
                return;
            }
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(tagvm));
        }

        public override bool OnBackPressed()
        {
            // Completes with the FilterOptions property as the caller set it. TrySetResult does
            // nothing once a result is set, so the first close wins.
            CompletionSource?.TrySetResult(this.FilterOptions);
            return base.OnBackPressed();
        }

        private async Task SaveAndClose()
        {
            int filterCount = CountFilters();
            var selectedCategories = Categories.Where(c => c.Selected).Select(c => c.PoiAndLayerCategory);
            var filters = new FilterOptions
            {
                Range = Range,
                MaximumRouteLength = UpperRouteLength == 51 ? 99999 : (int)UpperRouteLength,
                MinimumRouteLength = LowerRouteLength == 51 ? 99999 : (int)LowerRouteLength,
                SelectedCategories = new List<PoiAndLayerCategory>(selectedCategories),
                SelectedTags = Tags.Skip(1).Select(t => t.Text).ToList(),
                FilterCount = filterCount
            };

            // The result is set before the modal page is closed.
            CompletionSource?.TrySetResult(filters);
            await CloseModal();
        }

        private async Task DontSaveAndCloseAsync()
        {
            // Null marks a close without saving.
            CompletionSource?.TrySetResult(null);
            await CloseModal();
        }
    }
}
