/*
 * Fixes TemplateId to VideoTemplateId; assigning TemplateId does not change what it returns.
 */
namespace LayersDTO.Templating
{
    public class VideoTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.VideoTemplateId;
    }
}
