/*
 * Drives an audio template page. It resolves the audio source and the image list from the
 * template, using either the stored URLs or locally saved files depending on whether the layer is
 * offline, and fills in the media player's notification details when playback starts. OnAppearing
 * loads audio and images once and subscribes to the shared CrossMediaManager state event, which
 * OnDisappearing removes. HasImages and HeightOfGrid are derived from the loaded images.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Models;
using LayersDTO.Templating;
using MediaManager;
using MediaManager.Media;
using MediaManager.Playback;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class AudioTemplateViewModel : BaseTemplateViewModel
    {
        public bool Attached
        {
            get => _attached;
            set => SetPropertyValue(ref _attached, value);
        }

        public string Text { get => GetTemplateValue(TemplateField.Text); set => SetTemplateValue(value, TemplateField.Text); }
        /// <summary>
        /// AutoPlay is kept as the raw stored text and is not parsed.
        /// </summary>
        public string AutoPlay { get => GetTemplateValue(TemplateField.AutoPlay); set => SetTemplateValue(value, TemplateField.AutoPlay); }

        private string _audio;
        /// <summary>
        /// The setter also writes the template record. The value loaded in OnAppearing is set on
        /// the field only, so it is not written back to the template.
        /// </summary>
        public string Audio { get => _audio; set { SetPropertyValue(ref _audio, value); SetTemplateValue(value, TemplateField.Audio); } }

        public StackLayout PlayerContainer { get; set; }
        private bool _attached = false;

        private string position;
        public string Position
        {
            get { return position; }
            set { SetPropertyValue(ref position, value); }
        }

        private string duration;
        public string Duration
        {
            get { return duration; }
            set { SetPropertyValue(ref duration, value); }
        }

        private event EventHandler<string> OnAudioSet;

        private readonly ISaveAndLoad _fileService;

        public List<ImageWithTap> Images { get => images; set => SetPropertyValue(ref images, value); }
        private List<ImageWithTap> images = null;

        public double HeightOfGrid { get => heightOfGrid; set => SetPropertyValue(ref heightOfGrid, value); }
        /// <summary>
        /// The value 350 stays in effect until OnAppearing computes a height, and also when image
        /// loading throws before that.
        /// </summary>
        private double heightOfGrid = 350;

        private bool _hasImages;
        public bool HasImages { get => _hasImages; set => SetPropertyValue(ref _hasImages, value); }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // Audio is loaded only while nothing is set yet, so a value assigned earlier through
            // the setter is kept.
            if (Audio == null)
                SetPropertyValue(ref _audio, await GetAudioAsync(), nameof(Audio));

            // CrossMediaManager.Current is shared, so each subscription here needs the matching
            // removal in OnDisappearing; otherwise the handler runs once for each extra
            // subscription.
            CrossMediaManager.Current.StateChanged += OnMediaPlayerStateChanged;

            try
            {
                // The ??= operator loads images on the first appearance only. Example: no Media1
                // records give an empty list, HasImages false and HeightOfGrid 44, while any image
                // gives 390.
                Images ??= await GetImagesAsync();
                HasImages = Images.Any();
                HeightOfGrid = HasImages ? 390 : 44;

            }
            catch (Exception ex)
            {
                // A failure while loading images is logged and swallowed, so the page keeps its
                // earlier Images, HasImages and HeightOfGrid values.
                Crashes.TrackError(ex);
            }

        }


        public override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossMediaManager.Current.StateChanged -= OnMediaPlayerStateChanged;

        }

        public AudioTemplateViewModel()
        {
            _fileService = DependencyService.Get<ISaveAndLoad>();
        }

        private async Task<List<ImageWithTap>> GetImagesAsync()
        {
            // IsOffline is queried once, and the result applies to every URL below.
            var offline = await Template.Layer.IsOffline();
            var images = new List<ImageWithTap>();
            foreach (var rec in Template.Records.Where(r => r.Field == TemplateField.Media1))
            {
                // Each Media1 record holds a JSON array of URLs, so one record can add several
                // images.
                var urls = JsonConvert.DeserializeObject<List<string>>(rec.Content);

                foreach (var url in urls)
                {
                    var newUrl = url;
                    if (offline)
                        newUrl = DependencyService.Get<ISaveAndLoad>().LoadFile(UrlToFileName.ConvertUrl(url), Template.Layer?.Id);

                    var image = new Models.ImageWithTap
                    {
                        TapClickEventHandler = null,
                        Url = new LayersDTO.FileUrl { UrlString = newUrl }
                    };

                    images.Add(image);
                }
            }

            return images;
        }

        private async Task<string> GetAudioAsync()
        {
            var audioUrl = GetTemplateValue(TemplateField.Audio);
            // Offline goes through GetAudioOffline. Online, the stored value is returned unless it
            // is the literal text "null", which maps to null; a missing record gives "" rather
            // than null.
            return await Template.Layer?.IsOffline() ? GetAudioOffline(audioUrl) : audioUrl != "null" ? audioUrl : null;
        }

        private string GetAudioOffline(string templateValue)
        {
            var url = Helpers.UrlToFileName.ConvertUrl(templateValue);
            var audio = _fileService.LoadFile(url, Template.Layer.Id);
            // The same rule applies to the loaded file value: the literal text "null" becomes
            // null.
            return audio != "null" ? audio : null;
        }

        private void OnMediaPlayerStateChanged(object sender, StateChangedEventArgs e)
        {
            // Only the Playing state refreshes the notification, so pausing or stopping leaves it
            // unchanged.
            if (e.State == MediaManager.Player.MediaPlayerState.Playing)
                SetMediaNotificationInformation();
        }

        private void SetMediaNotificationInformation()
        {
            // Title never returns null through GetTemplateValue, so it passes through unchanged. A
            // null layer ImageUrl is set to "" on the layer itself before it is used.
            CrossMediaManager.Current.Queue.Current.Title = Title ??= "";
            CrossMediaManager.Current.Queue.Current.AlbumImageUri = Template.Layer.ImageUrl ??= "";
        }
    }
}
