/*
 * Fixes TemplateId to ImageTemplateId; assigning TemplateId does not change what it returns.
 */
namespace LayersDTO.Templating
{
    public class ImageTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.ImageTemplateId;
    }
}
