/*
 * A reward for a user in a layer: title, Amount, colour, RewardType and date, with lists and
 * single instances of both question kinds, a Score against MaxScore, and start and end texts.
 */
using System;
using System.Collections.Generic;

namespace LayersDTO;

public class RewardDto
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string UserId { get; set; }
    public int Amount { get; set; }
    public string Color { get; set; }
    public RewardType RewardType { get; set; }
    public DateTime DateTime { get; set; }
    public List<MultipleChoiceQuestion> MultipleQuestions { get; set; }
    public List<OpenQuestion> OpenQuestions { get; set; }
    public MultipleChoiceQuestion MultipleChoiceQuestion { get; set; }
    public OpenQuestion OpenQuestion { get; set; }
    public int Score { get; set; }
    public string StartText { get; set; }
    public string EndText { get; set; }
    public string LayerId { get; set; }
    public int MaxScore { get; set; }
}
