/*
 * Describes one layer entry in a list: its text, images, company branding, paid and download
 * state, size and distance, for binding to a row template. Every property except Featured and
 * IsGame is stored in a backing field and set through SetPropertyValue.
 */
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Theme;
using LayersDTO;
using Xamarin.Forms.GoogleMaps;

namespace LayersAppV3.Core.Bindables
{
    public class LayerListItemBindable : BindableBase
    {
        private string _name;
        private string _description;
        private string _category;
        private string _id;
        private string _imageUrl;
        private string _companyPicure;
        /// <summary>
        /// Starts as the light-theme background constant from Colors, so an item whose company
        /// colour is never assigned still has a usable hex value.
        /// </summary>
        private string _companyBackgroundHex = Colors.BACKGROUND_LIGHT_THEME;
        private double _distanceToClosestPoi;
        private string _groupName;
        private string _companyName;
        private bool _isDownloaded = false;
        /// <summary>
        /// PaidLayer and Paid are separate flags with independent backing fields; nothing here
        /// keeps them consistent with each other.
        /// </summary>
        private bool _paidLayer;
        private bool _paid;
        private int _size;

        public string Name { get => _name; set => SetPropertyValue(ref _name, value); }
        public string Description { get => _description; set => SetPropertyValue(ref _description, value); }
        public string Category { get => _category; set => SetPropertyValue(ref _category, value); }
        public string Id { get => _id; set => SetPropertyValue(ref _id, value); }
        /// <summary>
        /// Featured and IsGame are plain auto-properties; changing them does not go through
        /// SetPropertyValue, so they should be set before the item is bound.
        /// </summary>
        public bool Featured { get; set; }

        public string ImageUrl { get => _imageUrl; set => SetPropertyValue(ref _imageUrl, value); }
        public string CompanyPicture { get => _companyPicure; set => SetPropertyValue(ref _companyPicure, value); }
        public double DistanceToClosestPoi { get => _distanceToClosestPoi; set => SetPropertyValue(ref _distanceToClosestPoi, value); }
        public string GroupName { get => _groupName; set => SetPropertyValue(ref _groupName, value); }
        public string CompanyName { get => _companyName; set => SetPropertyValue(ref _companyName, value); }

        public string CompanyBackgroundHex { get => _companyBackgroundHex; set => SetPropertyValue(ref _companyBackgroundHex, value); }
        public bool PaidLayer { get => _paidLayer; set => SetPropertyValue(ref _paidLayer, value); }
        public bool Paid { get => _paid; set => SetPropertyValue(ref _paid, value); }
        public bool IsDownloaded { get => _isDownloaded; set => SetPropertyValue(ref _isDownloaded, value); }
        public int Size { get => _size; set => SetPropertyValue(ref _size, value); }
        public bool IsGame { get; set; }
    }
}
