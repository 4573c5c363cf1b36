/*
 * Extension methods that tell whether a template, or any template in a sequence, asks a question.
 * A null sequence or a null template counts as no question.
 */
using System.Collections.Generic;
using System.Linq;
using LayersDTO.Templating;

namespace LayersAppV3.Core.Helpers
{
    public static class BaseTemplateExtension
    {
        public static bool TemplatesHaveQuestionTemplate(this IEnumerable<BaseTemplate> templates)
        {
            if(templates == null)
                return false;
            
            return templates.Any(c => TemplateIsQuestionTemplate(c));
            
        }
         public static bool TemplateIsQuestionTemplate(this BaseTemplate template)
        {
            if(template == null)
                return false;
            
            // Three template ids count as questions: the two slot variants and the plain question.
            return template.TemplateId == TemplateId.SlotQuestion || template.TemplateId == TemplateId.SlotQuestionWithAnswer || template.TemplateId == TemplateId.Question;
        }
    }
}
