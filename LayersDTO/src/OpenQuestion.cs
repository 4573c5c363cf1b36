/*
 * A Question with its Answers; it has the same shape as MultipleChoiceQuestion.
 */
using System.Collections.Generic;

namespace LayersDTO;

public class OpenQuestion
{
    public Question Question { get; set; }

    public IEnumerable<Answer> Answers { get; set; }
}
