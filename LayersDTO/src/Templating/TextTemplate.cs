/*
 * Fixes TemplateId to TextTemplateId; assigning TemplateId does not change what it returns.
 */
namespace LayersDTO.Templating
{
    public class TextTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.TextTemplateId;
    }
}
