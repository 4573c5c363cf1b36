using Cyritra.Translate.Attributes;

namespace LayersDTO.Templating
{
    /// <summary>
    /// This is a template record . It is used to store a field value to a template field.
    /// </summary>
    public class TemplateRecord
    {
        /// <summary>
        /// Gets or sets the record  field.
        /// </summary>
        /// <value>
        /// The field.
        /// </value>
        public TemplateField Field { get; set; }

        /// <summary>
        /// Gets or sets the content. It can be url, text, markdown, or encryptDecryptType.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        [Translate]
        public string Content { get; set; }
    }
}
