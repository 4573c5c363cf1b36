/*
 * Reports PhotoAssignmentId, the same id as PhotoAssignmentTemplate, so TemplateId alone cannot
 * tell them apart.
 */
namespace LayersDTO.Templating
{
    public class ImageAssignmentTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.PhotoAssignmentId;
    }
}
