/*
 * Update request for an image template in which only Id is required. Validate first checks that at
 * least one field was sent. It then checks a non-empty ImageUrl for the blob storage host and a
 * .jpg or .png extension.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text.RegularExpressions;

namespace LayersDTO.Templating.Api
{
    public class PutApiImageTemplate : IApiTemplate, IValidatableObject
    {
        [Required] public string Id { get; set; }
        public string PoiId { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }
        public string ImageUrl { get; set; }

        public TemplateId Type { get; } = TemplateId.ImageTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Name and Text count as missing when null or empty, but ImageUrl only when null. An
            // empty ImageUrl therefore counts as sent and, with nothing else set, passes without
            // error.
            if (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Text) && ImageUrl==null)
            {
                yield return new ValidationResult("Any of these fields must be sent to change anything.",
                    new[] { "Name", "Text", "ImageUrl" });
            }

            // From here on ImageUrl is non-empty.
            if (string.IsNullOrEmpty(ImageUrl)) yield break;
            if (ImageUrl != string.Empty && !IsValidBlobUrl(ImageUrl))
            {
                yield return new ValidationResult(
                    "ImageUrl must be a blob storage url.", new[] { "ImageUrl" });
            }

            var extension = Path.GetExtension(ImageUrl);
            if (extension != ".jpg" && extension != ".png")
            {
                yield return new ValidationResult("The media must be a jpeg or a png file.", new[] { "ImageUrl" });
            }
        }

        private bool IsValidBlobUrl(string url)
        {
            // A scheme is required. The account part may not contain a slash, dot, colon, @, ? or
            // #, so the host must be exactly layersstorage<name>.blob.core.windows.net, and the
            // container segment starts with layers and contains no slash.
            var reg = new Regex(@"^https?:\/\/layersstorage[^\/.:@?#]*\.blob\.core\.windows\.net\/layers[^\/]*\/.*\..*$");
            return reg.Matches(url).Count > 0;
        }
    }
}
