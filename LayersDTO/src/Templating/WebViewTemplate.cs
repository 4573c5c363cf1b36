/*
 * Fixes TemplateId to WebViewTemplateId; assigning TemplateId does not change what it returns.
 */
namespace LayersDTO.Templating
{
    public class WebViewTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.WebViewTemplateId;
    }
}
