/*
 * Fixes TemplateId to OpenQuestionTemplateId; assigning TemplateId does not change what it
 * returns.
 */
namespace LayersDTO.Templating
{
    public class OpenQuestionTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.OpenQuestionTemplateId;
    }
}
