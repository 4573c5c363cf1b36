/*
 * Update request for a contact template in which only Id is required. When an image URL is given,
 * Validate requires it to be an http or https URL on the layers blob storage host that ends in
 * .jpg or .png.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text.RegularExpressions;

namespace LayersDTO.Templating.Api
{
    public class PutApiContactTemplate : IApiTemplate, IValidatableObject
    {
        [Required]
        public string Id { get; set; }
        public string PoiId { get; set; }

        public string Name { get; set; }
        public OpeningHours OpeningHours { get; set; }
        public ContactInfo ContactInfo { get; set; }
        public Address Address { get; set; }
        public string ImageUrl { get; set; }


        public TemplateId Type { get; } = TemplateId.ContactTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // A null or empty ImageUrl skips every check, so leaving out the image is never an
            // error.
            if (string.IsNullOrEmpty(ImageUrl)) yield break;
            if (!IsValidBlobUrl())
            {
                yield return new ValidationResult("ImageUrl must be a blob storage url.", new[] { "ImageUrl" });
            }

            var extension = Path.GetExtension(ImageUrl);
            // The match is exact and case-sensitive, so ".PNG" fails.
            if (extension != ".jpg" && extension != ".png")
            {
                yield return new ValidationResult("The media must be a jpeg or a png file.", new[] { "ImageUrl" });
            }
        }

        private bool IsValidBlobUrl()
        {
            // A scheme is required. The account part after layersstorage accepts upper- and
            // lower-case letters and digits, and the container part layers.* may span several
            // slashes.
            var reg = new Regex(@"^https?:\/\/layersstorage[a-zA-Z0-9]*\.blob\.core\.windows\.net\/layers.*\/.*\..*$");
            return reg.Matches(ImageUrl).Count > 0;
        }
    }
}
