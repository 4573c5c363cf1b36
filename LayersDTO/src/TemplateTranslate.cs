using LayersDTO.Templating;
using System;
using System.Collections.Generic;

namespace LayersDTO
{
    /// <summary>
    /// One language version of a template's records, keyed by TemplateId and LangCode.
    /// </summary>
    public class TemplateTranslate
    {
        /// <summary>
        /// Gets or sets the unique id.
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>
        /// The template id.
        /// </value>
        public string TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the lang code.
        /// </summary>
        /// <value>
        /// The lang code.
        /// </value>
        public string LangCode { get; set; }

        /// <summary>
        /// Gets or sets the translated records.
        /// </summary>
        /// <value>
        /// The translated records.
        /// </value>
        public List<TemplateRecord> TranslateRecords { get; set; }


        /// <summary>
        /// Gets or sets the created date.
        /// </summary>
        /// <value>
        /// The created date.
        /// </value>
        public DateTime Created { get; set; }
    }
}
