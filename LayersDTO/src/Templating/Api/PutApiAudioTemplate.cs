/*
 * Update request for an audio template in which only Id is required. Validate checks each image
 * URL, then checks the host and .mp3 extension of a non-null AudioUrl, and also whether anything
 * was sent at all. A null AudioUrl skips every audio check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;

namespace LayersDTO.Templating.Api
{
    public class PutApiAudioTemplate : IApiTemplate, IValidatableObject
    {
        [Required]
        public string Id { get; set; }
        public string PoiId { get; set; }

        public string Name { get; set; }
        public string Text { get; set; }
        public string AudioUrl { get; set; }
        public List<string> ImageUrls { get; set; } = new List<string>();


        public TemplateId Type { get; } = TemplateId.AudioTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Each image URL can yield a host error that names the URL itself and an extension
            // error.
            foreach (var url in ImageUrls)
            {
                if (!IsValidBlobUrl(url))
                {
                    yield return new ValidationResult(
                        "Url must be a blob storage url.", new[] { url });
                }

                var urlExtension = Path.GetExtension(url);
                if (urlExtension != ".jpg" && urlExtension != ".png")
                {
                    yield return new ValidationResult(
                        "The media must be a jpeg or a png file.", new[] { "AudioUrl" });
                }   
            }

            // A null AudioUrl means the audio is left unchanged, so no audio checks apply.
            if (AudioUrl==null){}
            else
            {
                // An empty AudioUrl fails the host check at once, without reaching the regex.
                if (AudioUrl==string.Empty || !IsValidBlobUrl(AudioUrl))
                {
                    yield return new ValidationResult(
                        "Url must be a blob storage url.", new[] { "AudioUrl" });
                }

                var extension = Path.GetExtension(AudioUrl);
                // The extension check is skipped for an empty AudioUrl, which already has the host
                // error.
                if (!string.IsNullOrEmpty(AudioUrl) && extension != ".mp3")
                {
                    yield return new ValidationResult("The media must be an mp3 file.", new[] { "AudioUrl" });
                }
                // Inside this branch AudioUrl is not null, so this error fires only for an empty
                // AudioUrl together with empty Name and Text and an empty ImageUrls list.
                if (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Text) && ImageUrls?.Any() == false &&
                    string.IsNullOrEmpty(AudioUrl))
                {
                    yield return new ValidationResult("Any of these fields must be sent to change anything.",
                        new[] { "Name", "Text", "AudioUrl", "ImageUrls" });
                }
            }
            
        }

        /// <summary>
        /// The scheme is optional, and the container part layers.* may span several slashes.
        /// </summary>
        private bool IsValidBlobUrl(string url)
        {
            var reg = new Regex(@"^(https?:\/\/)?layersstorage[a-z0-9]*\.blob\.core\.windows\.net\/layers.*\/.*\..*");
            return reg.Matches(url).Count > 0;
        }



    }
}
