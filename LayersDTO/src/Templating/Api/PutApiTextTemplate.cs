/*
 * Update request for a text template: only Id is required, and Name and Text, when sent, are
 * capped at 50 and 500 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LayersDTO.Templating.Api
{
    public class PutApiTextTemplate : IApiTemplate
    {
        [Required]
        public string Id { get; set; }

        public string PoiId { get; set; }

        [MaxLength(50)]
        public string Name { get; set; }

        [MaxLength(500)]
        public string Text { get; set; }

        public TemplateId Type { get; } = TemplateId.TextTemplateId;
    }
}
