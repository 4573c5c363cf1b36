/*
 * Presents a video template with its text and a video source that is fetched when the view first
 * appears. When the template's layer is offline, the source is a locally saved file named after
 * the video URL; otherwise it is the URL itself. Setting a new Video invokes SetSource so the view
 * can reload.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersDTO.Templating;
using Microsoft.AppCenter.Analytics;
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class VideoTemplateViewModel : BaseTemplateViewModel
    {
        public string Text { get => GetTemplateValue(TemplateField.Text); set => SetTemplateValue(value, TemplateField.Text); }
        private string _video;
        public string Video { get => _video;
            set 
            {
                // SetSource runs only when SetPropertyValue reports a changed value, and it must
                // be assigned before then or invoking it throws.
                if (SetPropertyValue(ref _video, value))
                    SetSource();
            }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // Fetched only while Video is null, so appearing again keeps the earlier source.
            if (Video == null)
                Video = await GetVideoAsync();
        }

        private async Task<string> GetVideoAsync()
        {
            if(await Template.Layer.IsOffline())
                return DependencyService.Get<ISaveAndLoad>().LoadFile(UrlToFileName.ConvertUrl(GetTemplateValue(TemplateField.Video)), Template.Layer.Id);
            return GetTemplateValue(TemplateField.Video);
        }

        /// <summary>
        /// Action for the View to detect a change in the source of the video
        /// </summary>
        public Action SetSource;
    }
}
