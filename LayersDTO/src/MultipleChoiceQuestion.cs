/*
 * A Question paired with its candidate Answers.
 */
using System.Collections.Generic;

namespace LayersDTO;

public class MultipleChoiceQuestion
{
    public Question Question { get; set; }
    public IEnumerable<Answer> Answers { get; set; }
}
