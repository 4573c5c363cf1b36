/*
 * A bindable answer linked to its question by QuestionId. Only CurrentState raises change
 * notification, through SetPropertyValue; Id, Text and QuestionId are plain auto-properties.
 */
using System;
using LayersAppV3.Core.ViewModels;
using LayersDTO;

namespace LayersAppV3.Core.Models
{
    public class AnswerBindableObject : BaseViewModel
    {
        public AnswerBindableObject()
        {
        }

        public Guid Id { get; set; }
        public string Text { get; set; }
        public Guid QuestionId { get; set; }

        private AnswerState currentState;

        public AnswerState CurrentState
        {
            get => currentState;
            set => SetPropertyValue(ref currentState, value);
        }
    }
}
