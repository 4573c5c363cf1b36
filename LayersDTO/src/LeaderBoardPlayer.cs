/*
 * One leaderboard row: player, game and mobile user ids, email and name, Score and TotalScore, and
 * FilledQuestions out of TotalQuestions.
 */
namespace LayersDTO;

public class LeaderBoardPlayer
{
    #region Properties

    public string PlayerId { get; set; }
    public string GameId { get; set; }
    public string MobileUserId { get; set; }
    public string Email { get; set; }
    public string Name { get; set; }
    public int TotalScore { get; set; }
    public int Score { get; set; }
    public int FilledQuestions { get; set; }
    public int TotalQuestions { get; set; }

    #endregion
}
