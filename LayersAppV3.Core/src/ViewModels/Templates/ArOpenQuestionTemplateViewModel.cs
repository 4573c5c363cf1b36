/*
 * Presents an AR open question whose text, accepted answers and follow-up scenes are stored as
 * records on the template, and grades the typed answer. CheckAnswerCommand runs CheckAnswer, which
 * compares UserAnswer with the stored answers, sets AnswerState, sends an analytics event, waits,
 * then passes the chosen scene and end flag to GoToSceneCommand. The owner must assign
 * GoToSceneCommand for any navigation to happen.
 */
using LayersAppV3.Core.Models;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArOpenQuestionTemplateViewModel : BaseTemplateViewModel
    {
        private AnswerState _answerState;
        private string _userAnswer;

        [Required]
        [Display(Name = "Vraag")]
        public string Question { get => GetTemplateValue(TemplateField.Question1); set => SetTemplateValue(value, TemplateField.Question1); }

        [Required]
        [DataType(DataType.MultilineText)]
        [Display(Name = "Antwoorden")]
        public List<string> Answers {
            get {
                try
                {
                    // All answers are kept as one JSON array string in the Question2 record, and
                    // the setter serializes the list back into that record.
                    return JsonConvert.DeserializeObject<List<string>>(GetTemplateValue(TemplateField.Question2));
                }
                catch
                {
                    // Text that is not a valid JSON list yields null here instead of throwing, so
                    // callers must handle a null list.
                    return null;
                }
            }
            set => SetTemplateValue(JsonConvert.SerializeObject(value), TemplateField.Question2);
        }

        public string ArOpenQuestionRightSceneId { get => GetTemplateValue(TemplateField.ArOpenQuestionRightSceneId); set => SetTemplateValue(value, TemplateField.ArOpenQuestionRightSceneId); }
        public string ArOpenQuestionWrongSceneId { get => GetTemplateValue(TemplateField.ArOpenQuestionWrongSceneId); set => SetTemplateValue(value, TemplateField.ArOpenQuestionWrongSceneId); }
        /// <summary>
        /// AnswerState and UserAnswer live only on this object and are never written to the
        /// template records.
        /// </summary>
        public AnswerState AnswerState { get => _answerState; set => SetPropertyValue(ref _answerState, value); }
        public string UserAnswer { get => _userAnswer; set => SetPropertyValue(ref _userAnswer, value); }

        public Command<SceneToEnd> GoToSceneCommand { get; set; }
        public bool GoToEndArRightAnswer { get => GetTemplateValueBool(TemplateField.GoToEndArRightAnswer); set => SetTemplateValueBool(value, TemplateField.GoToEndArRightAnswer); }
        public bool GoToEndArWrongAnswer { get => GetTemplateValueBool(TemplateField.GoToEndArWrongAnswer); set => SetTemplateValueBool(value, TemplateField.GoToEndArWrongAnswer); }
        public Command CheckAnswerCommand { get; set; }

        /// <summary>
        /// This constructor leaves Template and CheckAnswerCommand unset; only the other
        /// constructor wires the command.
        /// </summary>
        public ArOpenQuestionTemplateViewModel()
        {
        }

        public ArOpenQuestionTemplateViewModel(BaseTemplate template)
        {
            Template = template;
            CheckAnswerCommand = new Command(async () => await CheckAnswer());
        }

        private async Task CheckAnswer()
        {
            // An empty or null answer is ignored, with no state change, no event and no
            // navigation.
            if (string.IsNullOrEmpty(UserAnswer)) return;

            var answers = Answers;
            // Null entries are skipped, both sides are lower-cased, and only the user's answer has
            // trailing whitespace trimmed. Example: stored ["Paris"] and typed "paris  " compare
            // "paris" with "paris", giving Correct.
            AnswerState = answers != null && answers.Any(c => c != null && c.ToLower().Equals(UserAnswer.ToLower().TrimEnd()))
                ? AnswerState.Correct
                : AnswerState.Incorrect;

            var customProps = new Dictionary<string, string> {
              { "UserAnswer", UserAnswer },
              { "TemplateId", Template.Id },
              { "Correct", (AnswerState == AnswerState.Correct).ToString() },
            };

            // The event carries the answer exactly as typed, not the trimmed form used for
            // matching.
            Analytics.TrackEvent("Ar-openquestion", customProps);

            // Navigation starts 2500 ms after AnswerState has changed.
            await Task.Delay(2500);

            if (GoToSceneCommand != null)
            {
                var sceneId = AnswerState == AnswerState.Correct ? ArOpenQuestionRightSceneId : ArOpenQuestionWrongSceneId;
                var goToEnd = AnswerState == AnswerState.Correct ? GoToEndArRightAnswer : GoToEndArWrongAnswer;
                // An empty scene id becomes null, while a non-empty value that is not a GUID makes
                // the Guid constructor throw FormatException.
                var sceneIdGuid = !string.IsNullOrEmpty(sceneId) ? new Guid(sceneId) : (Guid?)null;

                // The scene and the end flag come from the same outcome. For example, Incorrect
                // pairs ArOpenQuestionWrongSceneId with GoToEndArWrongAnswer.
                GoToSceneCommand.Execute(new SceneToEnd(sceneIdGuid, goToEnd));
            }
        }
    }
}
