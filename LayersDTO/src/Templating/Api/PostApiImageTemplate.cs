/*
 * Create request for an image template with a required name, text and image URL. Validate checks
 * that the URL is on the layers blob storage host and ends in .jpg or .png.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text.RegularExpressions;

namespace LayersDTO.Templating.Api
{
    public class PostApiImageTemplate : IApiTemplate, IValidatableObject
    {
        public string Id { get; set; }

        [Required]
        public string PoiId { get; set; }

        [Required] public string Name { get; set; }

        [Required] public string Text { get; set; }
        [Required] public string ImageUrl { get; set; }

        [Required]
        public TemplateId Type { get; } = TemplateId.ImageTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The host and extension checks run independently, so a wrong host and a wrong
            // extension yield two errors.
            if (!IsValidBlobUrl())
            {
                yield return new ValidationResult("ImageUrl must be a blob storage url.", new[] { "ImageUrl" });
            }

            var extension = Path.GetExtension(ImageUrl);
            if (extension != ".jpg" && extension != ".png")
            {
                yield return new ValidationResult("The media must be a jpeg or a png file.", new[] { "ImageUrl" });
            }
        }

        private bool IsValidBlobUrl()
        {
            // The scheme is optional, and because the container part is layers.* it may span
            // several slashes. For example, layersstorage1.blob.core.windows.net/layersx/sub/a.png
            // matches.
            var reg = new Regex(@"^(https?:\/\/)?layersstorage[a-z0-9]*\.blob\.core\.windows\.net\/layers.*\/.*\..*");
            return reg.Matches(ImageUrl).Count > 0;
        }
    }
}
