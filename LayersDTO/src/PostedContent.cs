/*
 * Pairs raw content bytes with the template field and the name they belong to.
 */
using LayersDTO.Templating;

namespace LayersDTO
{
    public class PostedContent
    {
        public byte[] Content { get; set; }

        public TemplateField Field { get; set; }

        public string Name { get; set; }
    }
}
