using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// An answer given to a question of a game, kept until it is sent (Sent).
    /// </summary>
    public class AnswerEntity
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string AnswerId { get; set; }
        public string AnswerText { get; set; }
        public string GameId { get; set; }
        public string QuestionId { get; set; }
        public string Url { get; set; }
        public bool CorrectAnswer { get; set; }
        public bool Sent { get; set; }
        public int Points { get; set; }
    }
}
