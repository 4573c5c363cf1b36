using LayersDTO.Templating;
using System;

namespace LayersDTO
{
    /// <summary>
    /// this is part of the poi Test
    /// </summary>
    public class Question
    {
        /// <summary>
        /// A null Type means no question type is set. A null CorrectAnswer means no answer id is
        /// marked correct.
        /// </summary>
        public Guid Id { get; set; }

        public QuestionType? Type { get; set; }

        public string Text { get; set; }

        public int Points { get; set; }

        public Guid? CorrectAnswer { get; set; }

        public string PoiId { get; set; }

        public string UserId { get; set; }

    }
}
