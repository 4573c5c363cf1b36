/*
 * Reports PhotoAssignmentId, the same id as ImageAssignmentTemplate, so TemplateId alone cannot
 * tell them apart.
 */
namespace LayersDTO.Templating
{
    public class PhotoAssignmentTemplate : BaseTemplate
    {
        public override TemplateId TemplateId => TemplateId.PhotoAssignmentId;
    }
}
