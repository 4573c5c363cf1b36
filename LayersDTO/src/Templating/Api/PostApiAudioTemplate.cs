/*
 * Create request for an audio template on a point of interest. Attributes enforce the required
 * fields, and Validate checks that each image URL and the audio URL point at the layers blob
 * storage host and carry an allowed extension. Errors are yielded lazily, so they appear only as
 * the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.IO;

namespace LayersDTO.Templating.Api
{
    public class PostApiAudioTemplate : IApiTemplate, IValidatableObject
    {
        public string Id { get; set; }
        [Required]
        public string PoiId { get; set; }

        [Required] public string Name { get; set; }
        [Required] public string Text { get; set; }
        [Required] public string AudioUrl { get; set; }
        public List<string> ImageUrls { get; set; } = new List<string>();


        /// <summary>
        /// Type is read-only and fixed for this class; an enum value is never null, so [Required]
        /// here always passes.
        /// </summary>
        [Required]
        public TemplateId Type { get; } = TemplateId.AudioTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Each image URL can yield up to two errors, one for the host and one for the
            // extension; the host error names the URL itself as the member.
            foreach (var url in ImageUrls)
            {
                if (!IsValidBlobUrl(url))
                {
                    yield return new ValidationResult(
                        "Url must be a blob storage url.", new[] { url });
                }

                var urlExtension = Path.GetExtension(url);
                // The comparison is exact and case-sensitive, so ".JPG" or ".jpeg" fails.
                if (urlExtension != ".jpg" && urlExtension != ".png")
                {
                    yield return new ValidationResult(
                        "The media must be a jpeg or a png file.", new[] { "AudioUrl" });
                }
            }

            if (!IsValidBlobUrl(AudioUrl))
            {
                yield return new ValidationResult(
                    "Url must be a blob storage url.", new[] { "AudioUrl" });
            }

            // A null AudioUrl passes the host check but has no extension, so it still yields the
            // mp3 error.
            var extension = Path.GetExtension(AudioUrl);
            if (extension != ".mp3")
            {
                yield return new ValidationResult("The media must be an mp3 file.", new[] { "AudioUrl" });
            }
        }

        /// <summary>
        /// The scheme is optional here. The host must be layersstorage plus lowercase letters or
        /// digits, and the container segment must start with layers and contain no slash, followed
        /// by a path that contains a dot. Example:
        /// layersstorage1.blob.core.windows.net/layersmedia/a.mp3 matches.
        /// </summary>
        private static bool IsValidBlobUrl(string url)
        {
            if (url == null) return true;
            var reg = new Regex(@"^(https?:\/\/)?layersstorage[a-z0-9]*\.blob\.core\.windows\.net\/layers[^\/]*\/.*\..*$");
            return reg.Matches(url).Count > 0;
        }
    }
}
