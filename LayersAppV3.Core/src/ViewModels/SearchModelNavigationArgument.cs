using System;
using LayersAppV3.Core.Bindables;
using LayersDTO;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// The search chosen on the home page, handed to the layers page so that it opens with the
    /// same place, text and date.
    /// </summary>
    public class SearchModelNavigationArgument : INavigationArgument
    {
        public PlaceBindable Place { get; set; }
        public string SearchText { get; set; }
        public DateTime Time { get; set; }
    }
}
