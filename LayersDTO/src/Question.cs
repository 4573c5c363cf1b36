/*
 * A game question with a Score, an Ordernr, an attached Poi and a RewardType of Multiple or Open.
 */
using System;

namespace LayersDTO;

public class Question
{
    public Guid Id { get; set; }
    public string Text { get; set; }
    public string GameId { get; set; }
    public int Score { get; set; }
    public int Ordernr { get; set; }
    public Poi Poi { get; set; }
    public RewardType Type { get; set; }
}
