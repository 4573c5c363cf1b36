/*
 * Answer text linked to its question by QuestionId; a new instance starts in state NotAnswered.
 */
using System;

namespace LayersDTO;

public class Answer
{
    public Guid Id { get; set; }
    public string Text { get; set; }

    public Guid QuestionId { get; set; }

    public AnswerState CurrentState { get; set; } = AnswerState.NotAnswered;
}
