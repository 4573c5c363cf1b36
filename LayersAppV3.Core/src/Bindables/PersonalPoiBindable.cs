/*
 * Form state for creating a personal POI: the recipient email, target layer, map position and
 * radius, a start date with a formatted label, and the title, description and text.
 */
using LayersAppV3.Core.Mvvm;
using System;
using Xamarin.Forms.GoogleMaps;

namespace LayersAppV3.Core.Bindables
{
    public class PersonalPoiBindable : BindableBase
    {
        private string _emailTo;
        /// <summary>
        /// PositionSet is a separate flag; assigning Position does not set it.
        /// </summary>
        private bool _positionSet;
        private DateTime _dateFrom;
        private string _dateFromString;
        private string _title;
        private string _description;
        private string _text;

        public string EmailTo { get => _emailTo; set => SetPropertyValue(ref _emailTo, value); }

        public Guid? LayerIdTo { get; set; }
        public Position Position { get; set; }
        public int Radius { get; set; }
        public bool PositionSet { get => _positionSet; set => SetPropertyValue(ref _positionSet, value); }

        /// <summary>
        /// Updates DateFromString before storing the date, so the label changes first; the format
        /// gives the day, the month name abbreviated for the current culture, the year and 24-hour
        /// time.
        /// </summary>
        public DateTime DateFrom { get => _dateFrom; set
            {
                DateFromString = value.ToString("dd MMM yyyy, HH:mm");
                SetPropertyValue(ref _dateFrom, value);
            }
        }
        public string DateFromString { get => _dateFromString; set => SetPropertyValue(ref _dateFromString, value); }

        public string Title { get => _title; set => SetPropertyValue(ref _title, value); }
        public string Description { get => _description; set => SetPropertyValue(ref _description, value); }
        public string Text { get => _text; set => SetPropertyValue(ref _text, value); }
    }
}
