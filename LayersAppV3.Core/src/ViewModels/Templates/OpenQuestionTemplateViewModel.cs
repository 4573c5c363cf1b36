/*
 * Drives an open question, where a typed answer is compared with a stored expected answer.
 * InitAsync reads the question text, image URLs (swapped for local files when the layer is
 * offline) and the first entry of the answers record, which serves both as the expected text and
 * as the answer object the result is saved against. It then asks AnswerLogic for an answer already
 * saved for this question and game code. If one exists, its text is restored and scored without
 * saving again. SubmitAnswerCommand compares GivenAnswer with the expected text, ignoring case and
 * surrounding spaces, then updates feedback and animation and saves the result.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SelneNor.Core.Mvvm.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials.Interfaces;
using System;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class OpenQuestionTemplateViewModel : BaseTemplateViewModel
    {
        readonly ITranslator _translator;

        private readonly IAppSettings _appSettings;

        /// <summary>
        /// Set only when InitAsync restores a saved answer; it makes SubmitAnswer skip the
        /// animation and the save.
        /// </summary>
        private bool _allreadySubmitted = false;

        /// <summary>
        /// Built in the constructor from the injected translator, data context and settings;
        /// handles the lookup and saving of answers.
        /// </summary>
        public AnswerLogic _answerLogic;

        private bool correctAnswer = false;
        public bool CorrectAnswer
        {
            get { return correctAnswer; }
            set { SetPropertyValue(ref correctAnswer, value); }
        }

        private bool answerSubmitted = false;
        public bool AnswerSubmitted
        {
            get { return answerSubmitted; }
            set { SetPropertyValue(ref answerSubmitted, value); }
        }

        private List<FileUrl> images = null;
        public List<FileUrl> Images
        {
            get { return images; }
            set { SetPropertyValue(ref images, value); }
        }

        public string Text
        {
            get { return GetTemplateValue(TemplateField.Text); }
            set { SetTemplateValue(value, TemplateField.Text); }
        }

        private double heightOfGrid = 350;
        public double HeightOfGrid
        {
            get { return heightOfGrid; }
            set { SetPropertyValue(ref heightOfGrid, value); }
        }

        private int questionIndex;
        public int QuestionIndex
        {
            get { return questionIndex; }
            set { SetPropertyValue(ref questionIndex, value); }
        }

        public string Points
        {
            get { return GetTemplateValue(TemplateField.Points); }
            set { SetTemplateValue(value, TemplateField.Points); }
        }

        /// <summary>
        /// Holds the typed answer that SubmitAnswer reads; a null value makes the comparison throw,
        /// and the catch reports it.
        /// </summary>
        private string givenAnswer;
        public string GivenAnswer
        {
            get { return givenAnswer; }
            set { SetPropertyValue(ref givenAnswer, value); }
        }

        private string answerFeedbackText;
        public string AnswerFeedbackText
        {
            get { return answerFeedbackText; }
            set { SetPropertyValue(ref answerFeedbackText, value); }
        }

        private bool playAnimation = false;
        public bool PlayAnimation
        {
            get { return playAnimation; }
            set { SetPropertyValue(ref playAnimation, value); }
        }
        private float progress=0;
        public float Progress
        {
            get { return progress; }
            set { SetPropertyValue(ref progress, value); }
        }
        private double opacityPoints=0;
        public double OpacityPoints
        {
            get { return opacityPoints; }
            set { SetPropertyValue(ref opacityPoints, value); }
        }

        private ObservableRangeCollection<AnswerBindableObject> answers;
        public ObservableRangeCollection<AnswerBindableObject> Answers
        {
            get { return answers; }
            set { SetPropertyValue(ref answers, value); }
        }

        private AnswerBindableObject selectedAnswer;
        public AnswerBindableObject SelectedAnswer
        {
            get { return selectedAnswer; }
            set
            {
                // Ignores changes once submitted; on restore, InitAsync replaces SelectedAnswer
                // before AnswerSubmitted becomes true.
                if (AnswerSubmitted)
                    return;

                if (value != null)
                    SubmitAnswerVisible = true;
                SetPropertyValue(ref selectedAnswer, value);
            }
        }

        private bool submitAnswerVisible = false;
        public bool SubmitAnswerVisible
        {
            get { return submitAnswerVisible; }
            set { SetPropertyValue(ref submitAnswerVisible, value); }
        }

        private string animation;
        public string Animation
        {
            get { return animation; }
            set { SetPropertyValue(ref animation, value); }
        }

        /// <summary>
        /// Expected answer text, taken from the first entry of the answers record.
        /// </summary>
        private string answerToQuestion;
        public string AnswerToQuestion
        {
            get { return answerToQuestion; }
            set { SetPropertyValue(ref answerToQuestion, value); }
        }

        public IAsyncDelegateCommand SubmitAnswerCommand { get; set; }

        public string CorrectId { get; set; }
        public string PoiId { get; set; }
        public bool HasImages { get; set; }

        public OpenQuestionTemplateViewModel(ITranslator translator, ILocalDataContext localDataContext, IAppSettings appSettings, IConnectivity connectivity)
        {
            _translator = translator;
            _appSettings = appSettings;
            _answerLogic = new AnswerLogic(translator, localDataContext, appSettings);
            SubmitAnswerCommand = new AsyncDelegateCommand<bool?>(SubmitAnswer);
        }

        public async Task InitAsync()
        {
            QuestionIndex = IndexOfQuestion();
            Images = new List<FileUrl>();
            // ToList iterates over a separate list of the records.
            foreach (var record in Template.Records.ToList())
            {
                if (record.Field == TemplateField.QuestionText)
                {
                    // Copies the question text into the Text template field through the setter.
                    Text = record.Content;
                }
                else if (record.Field == TemplateField.Answers)
                {
                    var localAnswers = JsonConvert.DeserializeObject<List<AnswerBindableObject>>(record.Content);
                    if (localAnswers != null && localAnswers.Count > 0)
                    {
                        // The first answer supplies the expected text, and its QuestionId and Id
                        // are used for the lookup and the save.
                        AnswerToQuestion = localAnswers[0].Text;
                        // Accepted because AnswerSubmitted is still false here; this also makes
                        // the submit button visible.
                        SelectedAnswer = localAnswers[0];
                    }
                }
                else if (record.Field == TemplateField.Media)
                {
                    //// MEDIA URLS ////
                    var images = JsonConvert.DeserializeObject<List<string>>(record.Content);

                    // Offline state is checked per Media record; when offline, each URL becomes a
                    // local file path keyed by a converted file name and the layer id.
                    if (await Template.Layer.IsOffline())                    
                        images.ForEach(u => Images.Add(new FileUrl() { UrlString = DependencyService.Get<ISaveAndLoad>().LoadFile(LayersAppV3.Core.Helpers.UrlToFileName.ConvertUrl(u), Template.Layer.Id) }));                    
                    else
                        images.ForEach(u => Images.Add(new FileUrl() { UrlString = u }));
                }
            }
            HasImages = Images.Count > 0;
            HeightOfGrid = HasImages ? 350 : 44;

            // Needs SelectedAnswer from an answers record; without one the lookup is skipped.
            if (SelectedAnswer == null)
                return;
            // Keyed by the first answer's QuestionId and the game code from settings.
            var currentAnswer = await _answerLogic.GetCurrentAnswer(SelectedAnswer.QuestionId.ToString(),_appSettings.GameCode);
            if(currentAnswer!=null)
            {
                // A fresh object receives the Correct or Wrong state; its ids are not read,
                // because _allreadySubmitted skips the save.
                SelectedAnswer = new AnswerBindableObject();
                GivenAnswer = currentAnswer.AnswerText;
                // Must be set before SubmitAnswer so the restore does not replay the animation or
                // save again.
                _allreadySubmitted = true;
                // Scoring is awaited; AnswerSubmitted is set once it finishes.
                await SubmitAnswer(true);
                AnswerSubmitted = true;
            }
            else
            { 
                // Nothing was saved for this question, so it stays open for input.
                AnswerSubmitted = false;
            }
        }

        int IndexOfQuestion()
        {
            var allPois = GetQuestionPois();

            // Example: if PoiId belongs to the second question point, FindIndex gives 1 and the
            // index is 2; if it is not found, the index is 0.
            int index = allPois.FindIndex(p => p.Id == Template.PoiId) + 1;

            return index;
        }

        /// <summary>
        /// A point counts as a question when any of its templates has a QuestionText or
        /// OpenQuestionAnswer record.
        /// </summary>
        List<Poi> GetQuestionPois() => Template.Layer.Pois.Where(p => p.Templates.Any(t => t.Records.Any(r => r.Field == TemplateField.QuestionText || r.Field == TemplateField.OpenQuestionAnswer))).ToList();

        async Task SubmitAnswer(bool? onAppearing = false)
        {
            try
            {
                Progress = 0f; //reinicia a animacao
                OpacityPoints = 0;

                // Points must parse as an int; otherwise the catch reports the error and nothing
                // is scored.
                var pointsForAnswer = int.Parse( GetTemplateValue(TemplateField.Points));

                // Example: "  Paris " matches "paris", but inner spacing and punctuation must
                // match exactly.
                if (GivenAnswer.ToLower().Trim().Equals(AnswerToQuestion.ToLower().Trim()))
                {
                    SelectedAnswer.CurrentState = AnswerState.Correct;
                    AnswerFeedbackText = _translator.Get("TheAnswerIsCorrect");
                    AnswerSubmitted = true;
                    CorrectAnswer = true;
                    if (!_allreadySubmitted)
                    {

                        Animation = "RocketHappyPng.json";

                        PlayAnimation = true;

                        // Saves the typed text with the question and answer ids, so a later
                        // InitAsync can restore it as AnswerText.
                        await _answerLogic.SaveAnswer(SelectedAnswer.QuestionId.ToString(), SelectedAnswer.Id.ToString(),true, pointsForAnswer, GivenAnswer, null);
                    }
                }
                else
                {
                    SelectedAnswer.CurrentState = AnswerState.Wrong;
                    AnswerFeedbackText = _translator.Get("TheAnswerIsWrong");
                    // No answer is marked as the correct one here; only the state and the feedback
                    // text change.
                    AnswerSubmitted = true;
                    CorrectAnswer = false;
                    if (!_allreadySubmitted)
                    {
                        Animation = "RocketSadPng.json";
                        PlayAnimation = true;

                        await _answerLogic.SaveAnswer(SelectedAnswer.QuestionId.ToString(), SelectedAnswer.Id.ToString(),false, pointsForAnswer, GivenAnswer, null);
                    }
                }


            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }


    }
}
