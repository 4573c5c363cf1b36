/*
 * Drives a multiple-choice question. It loads images and lettered answers from the template's
 * records, restores any answer already saved for the current game, and scores a selected answer
 * against the CorrectAnswerId field. A selection comes through SetSelectedAnswerCommand or the
 * SelectedAnswer setter, which highlights the chosen item and shows the submit button.
 * SubmitAnswerCommand then marks answer states, shows translated feedback, starts an animation and
 * saves the result through AnswerLogic. Once AnswerSubmitted is true the selection is locked, and
 * InitAsync must run after Template and its Layer are set.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class MutipleChoiceTemplateViewModel : BaseTemplateViewModel
    {
        private readonly IAppSettings _appSettings;

        private readonly ITranslator _translator;

        private readonly AnswerLogic _answerLogic;

        private string animation = null;
        public string Animation
        {
            get { return animation; }
            set { SetPropertyValue(ref animation, value); }
        }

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

        /// <summary>
        /// Set only when a saved answer is restored; SubmitAnswer then rebuilds states and feedback
        /// but skips the animation and the save.
        /// </summary>
        private bool _allreadySubmitted = false;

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

        /// <summary>
        /// One-based position of this template's point of interest among the layer's question
        /// points, or 0 when it is not found.
        /// </summary>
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
                // Locks the selection after any submission, including a restored one.
                if (AnswerSubmitted) return;

                // Setting null does not hide the submit button if it is already shown.
                if (value != null) SubmitAnswerVisible = true;
                SetPropertyValue(ref selectedAnswer, value);
                // Runs after the field is stored so the highlight follows the new selection.
                SelectedItemHighLight();
            }
        }

        private bool submitAnswerVisible;
        public bool SubmitAnswerVisible
        {
            get { return submitAnswerVisible; }
            set { SetPropertyValue(ref submitAnswerVisible, value); }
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
        private double opacityPoints = 0;
        public double OpacityPoints
        {
            get { return opacityPoints; }
            set { SetPropertyValue(ref opacityPoints, value); }
        }

        public IAsyncDelegateCommand SubmitAnswerCommand { get; set; }

        public Command<AnswerBindableObject> SetSelectedAnswerCommand { get; set; }

        public bool HasImages { get; set; }

        public string CorrectId { get; set; }


        public MutipleChoiceTemplateViewModel(ITranslator translator, ILocalDataContext localDataContext, IAppSettings appSettings)
        {
            _appSettings = appSettings;
            _translator = translator;
            _answerLogic = new AnswerLogic(translator, localDataContext, appSettings);
            // The command parameter is bool?, matching SubmitAnswer's optional flag.
            SubmitAnswerCommand = new AsyncDelegateCommand<bool?>(SubmitAnswer);
            SetSelectedAnswerCommand = new Command<AnswerBindableObject>(SetSelectedAnswer);
            // Created here so InitAsync can add images and answers without null checks.
            Images = new List<FileUrl>();
            Answers = new ObservableRangeCollection<AnswerBindableObject>();
        }

        public async Task InitAsync()
        {
            // Reads Template.Layer.Pois, so Template and its Layer must be set first.
            QuestionIndex = IndexOfQuestion(Template);

            foreach (var record in Template.Records)
            {
                if (record.Field == TemplateField.Media)
                {
                    //// MEDIA URLS ////
                    var images = JsonConvert.DeserializeObject<List<string>>(record.Content);

                    // Offline state is checked per Media record; when offline, each URL becomes a
                    // local file path from LoadFile, keyed by a converted file name and the layer
                    // id.
                    if (await Template.Layer.IsOffline())                    
                        images.ForEach(u => Images.Add(new FileUrl() { UrlString = DependencyService.Get<ISaveAndLoad>().LoadFile(LayersAppV3.Core.Helpers.UrlToFileName.ConvertUrl(u), Template.Layer.Id) }));                    
                    else
                        images.ForEach(u => Images.Add(new FileUrl() { UrlString = u }));
                }                
                else if (record.Field == TemplateField.Answers)
                {
                    // Answers records hold a JSON array of answer objects; content of JSON null
                    // skips preparation and leaves Answers empty.
                    var localAnswers = JsonConvert.DeserializeObject<List<AnswerBindableObject>>(record.Content);

                    if (localAnswers != null)
                        PrepareAnswers(localAnswers);

                }                
            }

            HasImages = Images.Count > 0;
            HeightOfGrid = HasImages ? 350 : 44;

            // The saved-answer lookup uses the first answer's QuestionId together with the game
            // code from settings.
            if (Answers.Count > 0)
            {
                // This continuation is not awaited, so InitAsync can return before a saved answer
                // is restored; its work is posted to the UI thread.
                _answerLogic.GetCurrentAnswer(Answers[0].QuestionId.ToString(),_appSettings.GameCode).ContinueWith(r => Device.BeginInvokeOnMainThread(async () =>
                {
                     // A null result means nothing was saved, so the question stays open.
                     if(r.Result!=null)
                       {
                        // Matches by comparing each answer id's string form with the saved
                        // AnswerId; this runs before SubmitAnswer because the setter ignores
                        // changes once AnswerSubmitted is true.
                        SelectedAnswer = Answers.FirstOrDefault(c => c.Id.ToString().Equals(r.Result.AnswerId));
                        // Must be set before SubmitAnswer so the restore neither replays the
                        // animation nor saves again.
                        _allreadySubmitted = true;
                        await SubmitAnswer(true);
                        }
                }));
            }

        }

        int IndexOfQuestion(BaseTemplate template)
        {
            var allPois = GetQuestionPois();

            // Example: if PoiId belongs to the third question point, FindIndex gives 2 and the
            // index is 3; if it is not found, -1 plus 1 gives 0.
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
                // Points must parse as an int; otherwise int.Parse throws, the catch reports it
                // and nothing below runs.
                var pointsForAnswer = int.Parse(GetTemplateValue(TemplateField.Points));

                // Correctness is a string comparison between the CorrectAnswerId field and the
                // selected answer's id text.
                if (GetTemplateValue(TemplateField.CorrectAnswerId).Equals(SelectedAnswer.Id.ToString()))
                {
                    SelectedAnswer.CurrentState = AnswerState.Correct;
                    AnswerFeedbackText = _translator.Get("TheAnswerIsCorrect");
                    // Set before the save is awaited, so the selection is already locked while
                    // SaveAnswer is pending.
                    AnswerSubmitted = true;
                    CorrectAnswer = true;      

                    if(!_allreadySubmitted)
                    { 
                        Animation = "RocketHappyPng.json";
                        PlayAnimation = true;
                        await _answerLogic.SaveAnswer(SelectedAnswer.QuestionId.ToString(), SelectedAnswer.Id.ToString(),true, pointsForAnswer, null, null);       
                    }             
                }
                else
                {
                    SelectedAnswer.CurrentState = AnswerState.Wrong;
                    AnswerFeedbackText = _translator.Get("TheAnswerIsWrong");
                    AnswerSubmitted = true;
                    // The correct answer, found by the same id comparison, is also marked so the
                    // view can reveal it after a wrong choice.
                    Answers.FirstOrDefault(c => c.Id.ToString().Equals(GetTemplateValue(TemplateField.CorrectAnswerId))).CurrentState = AnswerState.AfterSubmitCorrect;
                    CorrectAnswer = false;
                    if (!_allreadySubmitted)
                    {
                        Animation = "RocketSadPng.json";
                        PlayAnimation = true;
                        await _answerLogic.SaveAnswer(SelectedAnswer.QuestionId.ToString(), SelectedAnswer.Id.ToString(),false, pointsForAnswer, null, null);
                    }
                }

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }     

        /// <summary>
        /// Goes through the setter so the lock and highlight rules apply to command-driven
        /// selections.
        /// </summary>
        void SetSelectedAnswer(AnswerBindableObject answer) => SelectedAnswer = answer;

        void PrepareAnswers(List<AnswerBindableObject> localAnswers)
        {
            var count = 0;
            foreach (var answer in localAnswers)
            {
                // Example: answers "Paris" and "Rome" become "a. Paris" and "b. Rome".
                answer.Text = IndexToLetter(count) + answer.Text;
                count++;
            }
            // Clearing before AddRange keeps a repeated init from duplicating answers.
            Answers.Clear();
            Answers.AddRange(localAnswers);
        }

        /// <summary>
        /// Adds the index to the character code of 'a': 0 gives "a. ", 2 gives "c. ", and 25 gives
        /// "z. ".
        /// </summary>
        string IndexToLetter(int number) => $"{(char)(('a') + number)}. ";

        void SelectedItemHighLight()
        {
            if (Answers == null || SelectedAnswer == null) return;
            foreach (var item in Answers)
            {
              
                // Every other answer is reset to Default, so only the matching item shows
                // Selected.
                item.CurrentState = item.Id.Equals(SelectedAnswer.Id) ? AnswerState.Selected : AnswerState.Default;
            }
        }


    }
}
