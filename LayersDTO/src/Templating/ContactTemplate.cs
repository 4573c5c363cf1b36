/*
 * Fixes TemplateId to ContactTemplateId; assigning TemplateId does not change what it returns.
 */
namespace LayersDTO.Templating
{
    public class ContactTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.ContactTemplateId;
    }
}
