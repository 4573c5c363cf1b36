/*
 * Quiz groups templates under an owner id, a code, a name and player details. QuizContent links
 * one quiz id to one template id, both as strings.
 */
using LayersDTO.Templating;

using System;
using System.Collections.Generic;

namespace LayersDTO
{
    /// <summary>
    /// other name is Game
    /// </summary>
    public class Quiz
    {
        public Guid Id { get; set; }

        public string UserId { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// This is a concrete List, unlike Poi.Templates, so callers can add templates to it
        /// directly.
        /// </summary>
        public List<BaseTemplate> Templates { get; set; }

        public string PlayerId { get; set; }

        public string GameId { get; set; }

        public string PlayerUserName { get; set; }

        public string Name { get; set; }

    }

    public class QuizContent
    {
        public string QuizId { get; set; }

        public string TemplateId { get; set; }

    }
}
