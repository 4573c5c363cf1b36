/*
 * Bindable map point of interest that carries identity, position, dates, templates and icons, plus
 * two pieces of derived display state. CanOpenPoi decides from the user's position and the POI's
 * radius whether the POI may be opened, and fills DistanceToSelectedPoi with a countdown, a
 * distance, "No gps" or the translated "Open". The PoiCategory setter picks BackgroundColor and
 * IconGlyph from Type, from the category value or from the shared category list, so Type must be
 * assigned before PoiCategory.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO;
using LayersDTO.Templating;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace LayersAppV3.Core.Bindables
{
    public class PoiBindable : BindableBase
    {
        private PoiAndLayerCategory poiCategory;
        private Color backgroundColor;
        private string iconGlyph;
        private string imageUrl;
        private ObservableCollection<TemplateIcon> templateIcons;
        /// <summary>
        /// The value is a single space until CanOpenPoi first runs.
        /// </summary>
        private string distanceToSelectedPoi = " ";
        private bool openPossible;
        private MessagePoiType _messageType;
        private PoiAvailability _poiAvailability;
        private ImageSource categoryIcon;

        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public LayersDTO.Position Position { get; set; }
        public bool HasRadius { get; set; }
        public int Radius { get; set; }
        public string LayerId { get; set; }
        public int SortOrder { get; set; }
        public bool QuestionAnswered { get; set; }
        public bool HasVibrated { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime DateFrom { get; set; }
        public bool HasPages { get; set; }
        public bool InRange { get; set; }
        public string ImageUrl { get => imageUrl; set => SetPropertyValue(ref imageUrl, value); }
        public ObservableCollection<TemplateIcon> TemplateIcons { get => templateIcons; set => SetPropertyValue(ref templateIcons, value); }
        public double WidthOfCell { get; set; }
        public string UserFrom { get; set; }
        public string UserNameFrom { get; set; }
        public int TemplateCount { get; set; }
        public IEnumerable<BaseTemplate> Templates { get; set; }
        public bool OpenPossible { get => openPossible; set => SetPropertyValue(ref openPossible, value); }
        public string DistanceToSelectedPoi { get => distanceToSelectedPoi; set => SetPropertyValue(ref distanceToSelectedPoi, value); }
        public IAsyncDelegateCommand<PoiBindable> OpenPagesCommand { get; set; }
        public MessagePoiType MessageType { get => _messageType; set => SetPropertyValue(ref _messageType, value); }

        public void CanOpenPoi(Plugin.Geolocator.Abstractions.Position userPosition, ITranslator translator)
        {
            // This early branch runs only when the runtime type is PersonalPoi and DateFrom is
            // still ahead; it shows a countdown and blocks opening. With 2 days 3 hours left it
            // shows "2d", with 5 hours 7 minutes "05:07u", and with 42 minutes "42m".
            if (this.GetType() == typeof(PersonalPoi))
            {
                if (DateFrom > DateTime.Now)
                {
                    var difference = DateFrom - DateTime.Now;
                    if (difference.Days > 0) DistanceToSelectedPoi = $"{difference.Days}d";
                    else if (difference.Hours > 0) DistanceToSelectedPoi = $"{difference.Hours.ToString("0#")}:{difference.Minutes.ToString("0#")}u";
                    else DistanceToSelectedPoi = $"{difference.Minutes}m";

                    OpenPossible = false;
                    return;
                }
            }
            // A positive Radius makes opening depend on distance; zero or a negative value means
            // the POI can always be opened.
            if (Radius > 0)
            {
                // Without a position fix the POI stays closed and the label reads "No gps".
                if (userPosition == null)
                {
                    OpenPossible = false;
                    DistanceToSelectedPoi = "No gps";
                }
                else
                {
                    // The distance is treated as kilometres: it is shown with up to two decimals
                    // and multiplied by 1000 to compare with Radius in metres. For example 0.25 km
                    // is 250 m, which opens a POI with Radius 300 but not one with Radius 200 or
                    // 250.
                    var distance = LocationHelper.GetDistance(userPosition, Position);
                    DistanceToSelectedPoi = $"{distance.ToString("0.##")}km";
                    OpenPossible = distance * 1000 < Radius;
                }
            }
            else
            {
                OpenPossible = true;
            }

            // Any open POI gets the translated "Open" label, which overwrites the distance text
            // written above.
            if (OpenPossible) DistanceToSelectedPoi = translator.Get("Open");
        }

        public PoiAvailability PoiAvailability { get => _poiAvailability; set => SetPropertyValue(ref _poiAvailability, value); }

        public PoiAndLayerCategory PoiCategory
        {
            get => poiCategory;

            set
            {
                // Type wins over the category: Beacon and Dynamic POIs get fixed colours and
                // glyphs whatever value is passed, but the value is still stored.
                if (this.Type == PoiType.Beacon)
                {
                    this.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                    this.IconGlyph = "\uf630";
                }
                else if (this.Type == PoiType.Dynamic)
                {
                    this.BackgroundColor = Color.FromHex("#946A58");
                    this.IconGlyph = "\uf002";
                }
                else if (value == PoiAndLayerCategory.Question)
                {
                    // Question-state colours are read from Application.Current.Resources by key
                    // and cast to Color, so those keys must hold Color values.
                    this.BackgroundColor = (Color)Application.Current.Resources["QuestionBackground"];
                    this.IconGlyph = "\uf128";
                }
                else if (value == PoiAndLayerCategory.CorrectQuestion)
                {
                    this.BackgroundColor = (Color)Application.Current.Resources["Correct"];
                    this.IconGlyph = "\uf00c";
                }
                else if (value == PoiAndLayerCategory.IncorrectQuestion)
                {
                    this.BackgroundColor = (Color)Application.Current.Resources["Incorrect"];
                    this.IconGlyph = "\uf00d";
                }
                else
                {
                    // Other categories are looked up in CategoryListHelper's list; if none
                    // matches, the setter returns early and leaves the colour, the glyph and the
                    // stored category unchanged.
                    var category = CategoryListHelper.GetCategoryList().FirstOrDefault(c => c.PoiAndLayerCategory == value);
                    if (category == null) return;
                    this.BackgroundColor = Color.FromHex(category.IconColor);
                    this.IconGlyph = category.IconGlyph;
                }
                // The category is stored only after its colour and glyph, so all three agree by
                // the time it changes.
                SetPropertyValue(ref poiCategory, value);
            }
        }

        public Color BackgroundColor { get => backgroundColor; set => SetPropertyValue(ref backgroundColor, value); }

        public string IconGlyph { get => iconGlyph; set => SetPropertyValue(ref iconGlyph, value); }

        /// <summary>
        /// Type is a plain auto-property that the PoiCategory setter reads; changing it later does
        /// not recolour the POI until PoiCategory is set again.
        /// </summary>
        public PoiType Type { get; set; }
        public Guid? StartingSceneId { get; set; }
        public bool GameThemed { get; set; }
        public ImageSource CategoryIcon { get => categoryIcon; set => SetPropertyValue(ref categoryIcon, value); }
    }
}
