/*
 * Fixes TemplateId to AudioTemplateId; assigning TemplateId does not change what it returns.
 */
namespace LayersDTO.Templating
{
    public class AudioTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.AudioTemplateId;
    }
}
