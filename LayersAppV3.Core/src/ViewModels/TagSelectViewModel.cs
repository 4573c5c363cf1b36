/*
 * Lets the user pick tags from the full list returned by ILayersLogic, narrowed by a
 * case-insensitive prefix search. Init must run first, because it fills AllTagList, DisplayTagList
 * and SelectedTagList, and every other method reads them. Tapping a tag toggles its Selected flag
 * and adds it to or removes it from the caller's collection. Reset clears every flag and replaces
 * that collection with one placeholder entry.
 */
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Resources;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class TagSelectViewModel : BaseViewModel
    {
        private readonly ILayersLogic _layersLogic;
        private string _tagSearchText;
        /// <summary>
        /// Holds the same TagBindable instances as AllTagList, so Selected flags survive filtering.
        /// </summary>
        private ObservableRangeCollection<TagBindable> _displayTagList;

        public IDelegateCommand ResetCommand { get; set; }
        public IDelegateCommand DoneCommand { get; set; }
        public Command SearchTextChangedCommand { get; set; } //needs to be a command because else we can't call async methods from a property
        public IDelegateCommand ClearTextCommand { get; set; }

        /// <summary>
        /// The caller's collection, kept by reference; taps and Reset change it in place, which is
        /// how the selection reaches the caller.
        /// </summary>
        private ObservableRangeCollection<TagBindable> SelectedTagList { get; set; }

        public string TagSearchText
        {
            get => _tagSearchText;
            set => SetPropertyValue(ref _tagSearchText, value);
        }

        private ObservableRangeCollection<TagBindable> AllTagList { get; set; }

        public ObservableRangeCollection<TagBindable> DisplayTagList
        {
            get => _displayTagList;
            set => SetPropertyValue(ref _displayTagList, value);
        }

        public TagSelectViewModel(ILayersLogic layersLogic, IDialogs dialogs)
        {
            _layersLogic = layersLogic;
            ResetCommand = new DelegateCommand(ResetTags);
            DoneCommand = new DelegateCommand(Done);
            // The filter runs from this command instead of in the property setter.
            SearchTextChangedCommand = new Command(UpdateList);
            ClearTextCommand = new DelegateCommand(ClearSearchText);
        }

        private void ClearSearchText()
        {
            TagSearchText = "";
        }

        /// <summary>
        /// An empty or null search shows all tags. Otherwise matching lowercases both sides and
        /// tests the start of each tag, so "Par" keeps "park" and "Paris" but drops "Sparrow".
        /// </summary>
        private void UpdateList()
        {
            var newList = AllTagList.ToList();
            if (!string.IsNullOrEmpty(TagSearchText))
            {
                var searchTextToLower = TagSearchText.ToLower();
                newList = AllTagList.Where(t => t.Text.ToLower().StartsWith(searchTextToLower)).ToList();
            }

            // Refills the existing collection instead of assigning a new one, so the view stays
            // bound to the same instance.
            DisplayTagList.ReplaceRange(newList);
        }

        /// <summary>
        /// Requires SelectedTagList to hold at least one entry, whose tap command is reused by the
        /// placeholder. Clearing the text only changes TagSearchText; the list is filtered again
        /// only when SearchTextChangedCommand runs.
        /// </summary>
        private void ResetTags()
        {
	        ClearSearchText();
			var resetCommand = SelectedTagList[0].TagTappedCommand;
            SelectedTagList.Clear();
            SelectedTagList.Add(new TagBindable
            {
                Text = null,
                TagTappedCommand = resetCommand
            });
            SetAllTags(false);
        }

        private void SetAllTags(bool selected)
        {
            foreach (var tag in AllTagList)
            {
                tag.Selected = selected;
            }
        }

        /// <summary>
        /// Returns without awaiting the pop; the selection is already written to the caller's
        /// collection.
        /// </summary>
        private void Done()
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Tags are sorted by Text with the default string comparer, and the same list seeds both
        /// collections.
        /// </summary>
        public async Task Init(ObservableRangeCollection<TagBindable> selectedTags)
        {
            var tags = await _layersLogic.GetAllTags();
            var tagBindings = tags.Select(tag => new TagBindable { Text = tag })
                .OrderBy(t => t.Text).ToList();
            AllTagList = new ObservableRangeCollection<TagBindable>(tagBindings);
            DisplayTagList = new ObservableRangeCollection<TagBindable>(tagBindings);

            SelectedTagList = selectedTags;

            foreach (var tag in DisplayTagList)
            {
                // Matching is by Text, so the caller's entries may be different objects from these
                // tags; the placeholder's null text matches none of them.
                if (SelectedTagList.Any(t => t.Text == tag.Text))
                {
                    tag.Selected = true;
                }

                tag.TagTappedCommand = new Command<TagBindable>(TagTapped);
            }
        }

        /// <summary>
        /// Adds the tapped instance itself. Removal searches by Text, because the matching entry
        /// may be an object that the caller passed to Init.
        /// </summary>
        private void TagTapped(TagBindable tag)
        {
            tag.Selected = !tag.Selected;
            if (tag.Selected)
            {
                SelectedTagList.Add(tag);
            }
            else
            {
                var existingTag = SelectedTagList.FirstOrDefault(t => t.Text == tag.Text);
                if (existingTag == null)
                    Crashes.TrackError(new ArgumentNullException(nameof(existingTag), "Tag never existed in list"));
                SelectedTagList.Remove(existingTag);
            }
        }
    }

    /// <summary>
    /// Text and Selected raise change notifications when set; TagTappedCommand does not.
    /// </summary>
    public class TagBindable : BindableBase
    {
        public Command TagTappedCommand { get; set; }

        private string _text;

        public string Text
        {
            get => _text;
            set => SetPropertyValue(ref _text, value);
        }

        private bool _selected;

        public bool Selected
        {
            get => _selected;
            set => SetPropertyValue(ref _selected, value);
        }
    }
}
