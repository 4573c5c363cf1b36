/*
 * Fixes TemplateId to MediaTemplateId and adds an attached PersonalPoi.
 */
namespace LayersDTO.Templating
{
    public class MediaTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.MediaTemplateId;

        public PersonalPoi PersonalPoi { get; set; }
    }
}
