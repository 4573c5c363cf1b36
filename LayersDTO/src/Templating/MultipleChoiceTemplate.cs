/*
 * Fixes TemplateId to MultipleChoiceTemplateId; assigning TemplateId does not change what it
 * returns.
 */
namespace LayersDTO.Templating
{
    public class MultipleChoiceTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.MultipleChoiceTemplateId;
    }
}
