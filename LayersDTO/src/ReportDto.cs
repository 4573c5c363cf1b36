/*
 * Report submission naming the report type, a message, the sender's email, and the layer and
 * template it concerns.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LayersDTO
{

    public class ReportDto
    {
        [Required]
        public TypeOfReport TypeOfReport { get; set; }

        public string Message { get; set; }

        public string Email { get; set; }

        public string LayerId { get; set; }

        public string TemplateId { get; set; }

        public string TemplateTitle { get; set; }

        /// <summary>
        /// TimeSend is left out of Newtonsoft JSON, so it is neither written nor read in that
        /// format.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DateTime TimeSend { get; set; }

        public string LayerName { get; set; }

        public string LayerOwner { get; set; }

    }
}
