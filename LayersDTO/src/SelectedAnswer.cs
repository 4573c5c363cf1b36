/*
 * Records one player's answer to one question in one game, all linked by string ids. It also holds
 * the awarded points, whether the answer was correct, the maximum points, and copies of the
 * question and answer text.
 */
using LayersDTO.Templating;
using System;

namespace LayersDTO
{
    /// <summary>
    /// This is used by players during the POI game
    /// </summary>
    public class SelectedAnswer
    {
        public string Id { get; set; }

        public string PlayerId { get; set; }

        public string GameId { get; set; }

        public string QuestionId { get; set; }

        public string AnswerId { get; set; }

        public int Points { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Created is nullable, so a stored answer may have no timestamp.
        /// </summary>
        public DateTime? Created { get; set; }

        public bool Correct { get; set; }

        public string AnswerText { get; set; }

        public string QuestionText { get; set; }

        public int MaxPoints { get; set; }



    }

}
