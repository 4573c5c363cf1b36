/*
 * Create request for a text template that attributes alone validate: name and text are required
 * and capped at 50 and 500 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LayersDTO.Templating.Api
{
    public class PostApiTextTemplate : IApiTemplate
    {
        public string Id { get; set; }
        [Required]
        public string PoiId { get; set; }

        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        [Required]
        [MaxLength(500)]
        public string Text { get; set; }

        [Required]
        public TemplateId Type { get; } = TemplateId.TextTemplateId;
    }
}
