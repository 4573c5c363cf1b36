/*
 * Builds the image list for a media template and sizes its grid from it, while the text, sender
 * and username-flag properties read and write template fields through the base class. On
 * appearing, images are loaded once from every Media record, whose content is a JSON array of
 * URLs. When the template's layer reports being offline, each URL is replaced by a locally stored
 * file path, looked up by a file name derived from the URL and by the layer id. Failures while
 * loading are reported to App Center Crashes instead of being thrown.
 */
using LayersAppV3.Core.Models;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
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
    public class MediaTemplateViewModel : BaseTemplateViewModel
    {
        public string Text
        {
            get { return GetTemplateValue(TemplateField.Text); }
            set { SetTemplateValue(value, TemplateField.Text); }
        }

        public string SenderName
        {
            get { return GetTemplateValue(TemplateField.SenderName); }
            set { SetTemplateValue(value, TemplateField.SenderName); }
        }

        public string SenderProfileUrl
        {
            get { return GetTemplateValue(TemplateField.SenderProfileImage); }
            set { SetTemplateValue(value, TemplateField.SenderProfileImage); }
        }

        /// <summary>
        /// Stored as a boolean under the UserName template field, not as a name.
        /// </summary>
        public bool ShowUserName
        {
            get { return GetTemplateValueBool(TemplateField.UserName); }
            set { SetTemplateValueBool(value, TemplateField.UserName); }
        }

        private string position;
        public string Position
        {
            get => position;
            set
            {
                SetPropertyValue(ref position, value);
            }
        }

        private List<ImageWithTap> images;
        public List<ImageWithTap> Images
        {
            get { return images; }
            set { SetPropertyValue(ref images, value); }
        }
        /// <summary>
        /// Starts at the tall value used when images exist; OnAppearing lowers it to 44 when there
        /// are none.
        /// </summary>
        private double heightOfGrid=390;
        public double HeightOfGrid
        {
            get { return heightOfGrid; }
            set { SetPropertyValue(ref heightOfGrid, value); }
        }
        private bool hasImages;
        public bool HasImages
        {
            get { return hasImages; }
            set { SetPropertyValue(ref hasImages, value); }
        }
        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // With no template, nothing loads and Images stays null.
            if (Template == null)
                return;                   

            try
            {
                // Images is fetched only while null, so later appearances reuse the first list;
                // setting it back to null makes the next appearance reload it.
                if (Images == null)
                    Images = await GetImages();
                
                // With no Media records the list is empty, so HasImages is false and the grid
                // height becomes 44.
                HasImages = Images.Any();
                HeightOfGrid = HasImages ? 390 : 44;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        private async Task<List<ImageWithTap>> GetImages()
        {
            // Offline state is checked once per load; a null Layer counts as online, so the
            // original URLs are kept.
            var offline = Template.Layer != null && await Template.Layer.IsOffline();
            var list = new List<ImageWithTap>();
            foreach (var record in Template.Records.Where(r => r.Field == TemplateField.Media))
            {
                // Content of JSON null gives a null list and the inner loop throws, which
                // OnAppearing catches and reports.
                var urls = JsonConvert.DeserializeObject<List<string>>(record.Content);
                foreach (var url in urls)
                {
                    var newUrl = url;

                    // The path returned by LoadFile replaces the URL as the image source.
                    if (offline)
                        newUrl = DependencyService.Get<ISaveAndLoad>().LoadFile(Helpers.UrlToFileName.ConvertUrl(url), Template.Layer?.Id);

                    var image = new ImageWithTap
                    {
                        Url = new LayersDTO.FileUrl() { UrlString = newUrl },
                    };
                    list.Add(image);
                }

            }
            return list;
        }
    }
}
