/*
 * Stores quiz answers locally, one row per question and game, and pushes rows not yet sent to a
 * remote service. SaveAnswer adds a row only when none exists for the question under the settings'
 * GameCode, then calls SendUnsentAnswers. SendUnsentAnswers uploads photo answers first to get a
 * URL, then sends the remaining rows in one batch and marks them sent. The template checks resolve
 * each question id (from the Id record for photo questions, otherwise from the first JSON answer
 * object) and look it up through QuestionHasBeenAnswered. The progress methods write their counts
 * and points into a QuizBindable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using SelneNor.Core.Auth;
using SelneNor.Core.Mvvm.Interfaces;
using Xamarin.Forms;
using LayersAppV3.Core.Helpers;


namespace LayersAppV3.Core.Logic
{
    //Handles saving and retriving data about answers
    public class AnswerLogic : BaseLogic, IAnswerLogic
    {
        /// <summary>
        /// Remote service used for answer and photo uploads; it comes from a new ServiceDataContext
        /// built in the constructor rather than from a parameter.
        /// </summary>
        private readonly ISpacetimeService _service;
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Local store for AnswerEntity and PoiEntity rows; the queries here load every row of a
        /// type with GetAll and filter in memory.
        /// </summary>
        private readonly ILocalDataContext _localDataContext;
        public AnswerLogic(ITranslator translator, ILocalDataContext localDataContext, IAppSettings appSettings) : base(translator)
        {
            this._appSettings = appSettings;
            this._localDataContext = localDataContext;
            var serviceDataContext = new ServiceDataContext();
            this._service = serviceDataContext.GetLayersService();
        }

        /// <summary>
        /// Saves question answered and sends it to service if possible
        /// </summary>
        /// <param name="questionId"></param>
        /// <param name="answerId"></param>
        /// <returns></returns>
        public async Task SaveAnswer(string questionId, string answerId, bool correctAnswer, int givenPoints, string givenAnswer = null, string url = null)
        {
            // Matches on question id and the current GameCode from settings, so the same question
            // in another game gets its own row; rows with a null QuestionId or GameId never match.
            AnswerEntity answer = (await _localDataContext.GetAll<AnswerEntity>())?.FirstOrDefault(c =>
                (c.QuestionId?.Equals(questionId) ?? false) && (c.GameId?.Equals(_appSettings.GameCode) ?? false));


            // An existing row is left untouched, so a second call for the same question and game
            // keeps the first answer, points and url; sending is still attempted.
            if (answer == null)
            {
                // Sent is not set, so this bool row starts unsent and SendUnsentAnswers below
                // picks it up; Id is a fresh GUID string.
                answer = new AnswerEntity()
                {
                    QuestionId = questionId,
                    AnswerId = answerId,
                    AnswerText = givenAnswer,
                    CorrectAnswer = correctAnswer,
                    Points = givenPoints,
                    GameId = _appSettings.GameCode,
                    Id = Guid.NewGuid().ToString(),
                    Url = url
                };

                await _localDataContext.InsertMappedObject(answer);
            }

            // Runs on every call, so earlier unsent answers are retried here too. A LogicException
            // from a failed send reaches the caller after the answer is already stored locally.
            await SendUnsentAnswers();
        }

        /// <summary>
        /// Gets full list of all answered questions
        /// </summary>
        /// <returns></returns>
        public async Task<List<AnswerEntity>> GetAllAnswersAsync(string GameId)
        {
            // Filters by the game id passed in, not by the settings' GameCode; rows without a
            // QuestionId are left out.
            return (await _localDataContext.GetAll<AnswerEntity>())
                ?.Where(c => c.QuestionId != null && c.GameId != null && c.GameId.Equals(GameId)).ToList();

        }

        /// <summary>
        /// Counts ammount of recieved points of how many total
        /// </summary>
        /// <returns></returns>
        public async Task<string> PointsOfTotalAsync(string GameId)
        {
            int points = 0;
            int total = 0;

            List<AnswerEntity> all = (await _localDataContext.GetAll<AnswerEntity>())?.ToList();


            List<AnswerEntity> answers = (await _localDataContext.GetAll<AnswerEntity>())
                ?.Where(c => c.QuestionId != null && c.GameId != null && c.GameId.Equals(GameId)).ToList();

            // Points counts only correct answers, while total counts every answer. Example: a
            // correct answer worth 10 and a wrong one worth 5 give points 10 and total 15.
            foreach (AnswerEntity item in answers)
            {
                if (item.CorrectAnswer)
                {
                    points += item.Points;
                }
                total += item.Points;
            }

            // Returned as text "points/total", for example "10/15"; with no matching answers it is
            // "0/0".
            return points + "/" + total;
        }

        public async Task<int> CurrentPointsAsync(string gameCode)
        {
            IEnumerable<AnswerEntity> answerEntities = await _localDataContext.GetAll<AnswerEntity>();

            // Sums Points over correct answers for the given game only, so wrong answers add
            // nothing and no answers gives 0. This is the same figure as the left side of
            // PointsOfTotalAsync.
            int points = answerEntities.Where(a => a.QuestionId != null && a.GameId != null && a.GameId == gameCode && a.CorrectAnswer).Sum(a => a.Points);

            return points;
        }

        /// <summary>
        /// Sends all local-only answered questions.
        /// </summary>
        /// <returns></returns>
        public async Task SendUnsentAnswers()
        {


            // Takes unsent rows from every game, not just the current GameCode.
            List<AnswerEntity> unsentAnswersEntitys = (await _localDataContext.GetAll<AnswerEntity>())?.Where(c => !c.Sent).ToList();

            if (unsentAnswersEntitys == null || unsentAnswersEntitys.Count == 0)
                return;

            // Photo answers are told apart by ".png" in AnswerText, the saved photo's file name
            // (their AnswerId is a fresh id). ResetGame also accepts ".jpg" there.
            List<AnswerEntity> images = unsentAnswersEntitys.Where(c => c.AnswerText?.Contains(".png") == true).ToList();

            // Photos go up one at a time before the batch, because each batched answer must carry
            // its photo URL.
            foreach (AnswerEntity image in images)
            {
                // An answer whose upload already produced a Url is not uploaded again. A failed
                // upload gives "", so it is tried again on the next pass. Such an answer is kept
                // out of the batch sent below and stays unsent.
                if (String.IsNullOrEmpty(image.Url))
                {
                    // SendPhotoToBlobStorage catches its own errors and returns "" on failure, so
                    // an upload failure never throws out of this loop.
                    string url = await SendPhotoToBlobStorage(image.AnswerText, _appSettings);
                    // The URL is set only on the in-memory entity; it reaches the store through
                    // the update after a successful batch send.
                    image.Url = url;
                }
            }



            // Example: three unsent rows, one of them a photo whose upload returned "", leaves two
            // rows to send, and the photo row is retried next time.
            unsentAnswersEntitys.RemoveAll(c => images.Contains(c) && String.IsNullOrEmpty(c.Url));
            if (unsentAnswersEntitys.Count == 0)
                return;

            // Copies each row into the service DTO; only these six fields go into the payload.
            List<SelectedAnswer> unsentAnswers = new List<SelectedAnswer>();
            foreach (AnswerEntity a in unsentAnswersEntitys)
            {
                unsentAnswers.Add(new SelectedAnswer()
                {
                    AnswerId = a.AnswerId,
                    GameId = a.GameId,
                    Points = a.Points,
                    AnswerText = a.AnswerText,
                    QuestionId = a.QuestionId,
                    Url = a.Url
                });
            }
            try
            {
                // A token is fetched on every send attempt, just before the service call.
                var authmanager = new AuthManager();
                // Get the token
                string token = await authmanager?.GetTokenAsync();

                // All answers go in one call, so the whole batch succeeds or fails together.
                await _service.StoreSelectedAnswers(token, unsentAnswers);

                // Rows are marked Sent only after the service call returns without an exception.
                // If it throws, no row in the batch is marked and all of them are resent next
                // time.
                unsentAnswersEntitys.ForEach(c => c.Sent = true);
                unsentAnswersEntitys.ForEach(c => this._localDataContext.UpdateMappedObject<AnswerEntity>(c));
            }
            catch (ApiException ex)
            {
                // Every API error is logged. An Unauthorized response is swallowed so callers
                // carry on, any other status is rethrown as a LogicException, and exceptions that
                // are not ApiException pass through unchanged.
                Crashes.TrackError(ex);
                if (ex.StatusCode != HttpStatusCode.Unauthorized) // Unauthorized answers stay unsent
                {
                    throw new LogicException("Network error", "Not logged in.", ex, ResultCode.Other);
                }
            }


        }

        /// <summary>
        /// Resets the game and removes all local saved questions
        /// </summary>
        /// <returns></returns>
        public async Task ResetGame()
        {
            // Clears answers from every game, not just the current one.
            IEnumerable<AnswerEntity> answers = await _localDataContext.GetAll<AnswerEntity>();

            foreach (AnswerEntity answer in answers)
            {
                // A photo answer's AnswerText is its saved file name, so the image file is removed
                // through the platform's ISaveAndLoad service before its row is deleted.
                if (answer.AnswerText != null && (answer.AnswerText.Contains(".png") || answer.AnswerText.Contains(".jpg")))
                    DependencyService.Get<ISaveAndLoad>().DeleteFile(answer.AnswerText, "");

                await _localDataContext.DeleteMappedObject<AnswerEntity>(answer);
            }
        }

        /// <summary>
        /// To check whether a question has been answered or not
        /// </summary>
        /// <param name="questionId"></param>
        /// <returns></returns>
        public async Task<bool> QuestionHasBeenAnswered(string questionId, string gameCode)
        {
            //If you quit an quizgame, and click on an quest-poi, the quest-poi will have the id as an question id
            if (string.IsNullOrEmpty(questionId))
                return false;

            // A null or empty id has already returned false above, before the store is read.
            IEnumerable<AnswerEntity> answers = await _localDataContext.GetAll<AnswerEntity>();

            // Any stored row for this question and game counts as answered, whether or not it is
            // sent or correct.
            return answers.Any(c =>
                (c.QuestionId?.Equals(questionId) ?? false) && (c.GameId?.Equals(gameCode) ?? false));
        }

        //Gets the answer given to a question
        public async Task<AnswerEntity> GetCurrentAnswer(string questionId, string gameCode)
        {
            IEnumerable<AnswerEntity> answers = await _localDataContext.GetAll<AnswerEntity>();

            // Returns the first row for this question and game, or null when none exists.
            return answers?.FirstOrDefault(c =>
                (c.QuestionId?.Equals(questionId) ?? false) && (c.GameId?.Equals(gameCode) ?? false));
        }

        /// <summary>
        /// Checks if questions have been answered and if so goes on
        /// </summary>
        /// <param name="templates"></param>
        /// <returns></returns>
        public async Task<bool> CheckIfQuestionHaveBeenAnswered(List<BaseTemplate> templates)
        {
            if (templates == null)
                return false;

            // Only question templates count; other template types do not affect the result.
            List<BaseTemplate> questionsTemplates = templates.Where(c => c.TemplateIsQuestionTemplate()).ToList();

            // A POI with no question templates gives false, not true.
            if (questionsTemplates != null && questionsTemplates.Any())
            {
                try
                {
                    // Contains all the bool values of all the question templates. 
                    // The first question template which isnt answered will return false 
                    List<bool> AnsweredQuestions = new List<bool>();
                    foreach (var questionTemplate in questionsTemplates)
                    {
                        // Photo questions keep their id in the Id record, while other question
                        // types keep it in the QuestionText record as a JSON list whose first
                        // element holds QuestionId.
                        if (questionTemplate.TemplateId == TemplateId.MultiplePhotoQuestion)
                        {
                            string photoQuestionId = questionTemplate.Records?.FirstOrDefault(n => n.Field == TemplateField.Id)?.Content;

                            bool photo = await QuestionHasBeenAnswered(photoQuestionId, _appSettings.GameCode);
                            AnsweredQuestions.Add(photo);
                        }
                        else
                        {
                            // Extracts the multiple-choice or fillInBlank question object
                            string questionObject = questionTemplate.Records.FirstOrDefault(n => n.Field == TemplateField.QuestionText)?.Content;
                            // A missing record, malformed JSON or an empty list throws here; the
                            // catch below logs the error and the method returns false.
                            AnswerBindableObject answerObject = (JsonConvert.DeserializeObject<List<AnswerBindableObject>>(questionObject)).First();

                            Guid questionId = answerObject.QuestionId;

                            bool exists = await QuestionHasBeenAnswered(questionId.ToString(), _appSettings.GameCode);

                            AnsweredQuestions.Add(exists);
                        }
                    }

                    // If all of the questions have been answered save the poiId in local database so user wont be prompted twice
                    if (AnsweredQuestions.All(c => c == true))
                    {
                        // The POI id is taken from the first template of the full list passed in,
                        // which need not be a question template.
                        string poiId = templates?.FirstOrDefault()?.PoiId;
                        // Marks the POI as answered in the local store so the check is recorded; a
                        // POI that is already marked is not rewritten.
                        await SetPoiQuestionAnswered(poiId);

                        return true;
                    }
                    else
                        return false;
                }
                catch (Exception ex) { Crashes.TrackError(ex); return false; }
            }
            else return false;
        }



        /// <summary>
        /// Sends a photo to the blob storage
        /// </summary>
        /// <param name="photoName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public async Task<string> SendPhotoToBlobStorage(string photoName, IAppSettings settings)
        {
            // An empty name gives "" without a network call, the same value as a failed upload, so
            // callers treat both as not uploaded.
            if (String.IsNullOrEmpty(photoName))
                return "";
            try
            {
                // The image bytes are read locally by file name, and that name is also sent as the
                // content's Name.
                PostedContent content = new PostedContent() { Field = TemplateField.QuestionImage, Content = await ImageConverter.ImageSourceToByteArray(photoName), Name = photoName };

                // Create instance of AuthManager
                var authmanager = new AuthManager();
                // Get the token
                string token = await authmanager?.GetTokenAsync();
                // The game code comes from the settings argument, not from the class field.
                FileUrl url = await _service.UploadAssignmentImage(token, content, settings.GameCode);

                // Only the URL string is returned to the caller, which stores it on the answer.
                return url.UrlString;
            }
            catch (Exception ex) { Crashes.TrackError(ex); return ""; }
        }


        //Checks the difference in progression of quiz and ar(if applicable)
        public async Task GetQuizProgression(QuizBindable quizSettings, Layer layer)
        {
            // With a null layer, quizSettings is left unchanged.
            if (layer == null)
                return;

            int progression = 0;

            // Counts POIs whose question templates are all answered. Each POI counted also gets
            // QuestionAnswered set in the local store as a side effect of the check.
            foreach (Poi poi in layer.Pois)
            {
                bool exists = await CheckIfQuestionHaveBeenAnswered(poi.Templates?.ToList());
                if (exists)
                    progression++;
            }

            quizSettings.Progresion = progression;
            // Points are replaced with the current game's correct-answer total, not added to the
            // old value.
            quizSettings.Points = await CurrentPointsAsync(_appSettings.GameCode);
        }


        public async Task<bool> GetQuizProgressionArGame(QuizBindable quizSettings, Layer layer)
        {
            if (layer == null)
                return false;

            // The previous counts are saved before they are overwritten so the method can report
            // whether anything changed.
            int currentProgression = quizSettings.Progresion;
            int currentCollectableProgression = quizSettings.CollectablePoisOpened;

            int progression = 0;
            int collectableProgression = 0;


            foreach (Poi poi in layer.Pois)
            {
                // Ar and ArCollectable POIs are counted separately by their local Opened flag, and
                // other types are skipped.
                switch (poi.Type)
                {
                    case PoiType.Ar:
                        if (await CheckIfArPoiIsDone(poi))
                            progression++;
                        break;

                    case PoiType.ArCollectable:
                        if (await CheckIfArPoiIsDone(poi))
                            collectableProgression++;
                        break;

                    case PoiType.Unkown: // Case zero = unkown
                        break;
                }
            }

            quizSettings.Progresion = progression;
            quizSettings.CollectablePoisOpened = collectableProgression;

            // True only if either count changed. Example: a stored Progresion of 2 that becomes 3
            // returns true, while identical counts return false.
            return (currentProgression != progression || currentCollectableProgression != quizSettings.CollectablePoisOpened);

        }

        /// <summary>
        /// Saves that the poi question has been answered 
        /// </summary>
        /// <returns></returns>
        private async Task SetPoiQuestionAnswered(string poiId)
        {
            if (string.IsNullOrEmpty(poiId))
                return;

            // An id with no local row does nothing.
            PoiEntity poi = (await this._localDataContext.GetAll<PoiEntity>())?.FirstOrDefault(c => c.Id == poiId);

            // The store is written only when the flag actually changes from false to true.
            if (poi != null && !poi.QuestionAnswered)
            {
                poi.QuestionAnswered = true;
                await this._localDataContext.UpdateMappedObject<PoiEntity>(poi);
            }
        }

        public async Task SetPoiQuestionCategories(Layer layer)
        {
            try
            {
                // Categories come from local answers only. Any error is logged and rethrown
                // wrapped in a LogicException.
                await SetPoiCategoriesLocal(layer);
            }
            catch (Exception ex) { Crashes.TrackError(ex); throw new LogicException("Something went wrong", null, ex, ResultCode.Other); }
        }

        private async Task SetPoiCategories(Layer layer)
        {
            // Filter only sets with base templates
            foreach (Poi poi in layer.Pois.Where(poi => poi.Templates.TemplatesHaveQuestionTemplate()).Select(poi => poi))
            {
                List<BaseTemplate> questionTemps = poi.Templates.Where(c => c.TemplateIsQuestionTemplate()).ToList();
                bool questionRight = true;
                bool questionHasBeenAnswered = true;

                foreach (var questionTemplate in questionTemps)
                {
                    if (questionTemplate.TemplateId == TemplateId.MultiplePhotoQuestion)
                    {
                        string photoQuestionId = questionTemplate.Records?.FirstOrDefault(n => n.Field == TemplateField.Id)?.Content;
                        bool photoExists = await QuestionHasBeenAnswered(photoQuestionId, _appSettings.GameCode);
                        if (!photoExists)
                            questionHasBeenAnswered = false;

                    }
                    else
                    {

                        // Extracts the multiple-choice or fillInBlank question object
                        string questionObject = questionTemplate.Records?.FirstOrDefault(n => n.Field == TemplateField.QuestionText)?.Content;
                        if (questionObject == null) continue;

                        AnswerBindableObject answerObject = (JsonConvert.DeserializeObject<List<AnswerBindableObject>>(questionObject)).First();

                        string questionId = answerObject.QuestionId.ToString();

                        if (questionId == null)
                        {
                            poi.PoiCategory = PoiAndLayerCategory.Unanswered;
                            continue;
                        }

                        AuthManager authmanager = new AuthManager();

                        // Get the token
                        string token = await authmanager?.GetTokenAsync();

                        //Gets selected answer
                        IList<SelectedAnswer> selectedAnswers = await _service.GetSelectedAnswers(token, new List<string>() { questionId });


                        SelectedAnswer selectedAnswer = selectedAnswers.Where(sa => sa.QuestionId == questionId).FirstOrDefault();
                        if (selectedAnswer != null)
                        {

                            //Sets it in the database
                            await _localDataContext.InsertOrUpdateMappedObject<AnswerEntity>(new AnswerEntity()
                            {
                                Id = Guid.NewGuid().ToString(),
                                AnswerId = selectedAnswer.AnswerId,
                                AnswerText = selectedAnswer.AnswerText,
                                CorrectAnswer = selectedAnswer.Correct,
                                GameId = selectedAnswer.GameId,
                                Points = selectedAnswer.Points,
                                QuestionId = selectedAnswer.QuestionId,
                                Sent = true,
                                Url = selectedAnswer.Url
                            });

                            bool right = selectedAnswer.Correct;
                            if (!right)
                                questionRight = false;
                        }
                        else
                        {
                            questionHasBeenAnswered = false;
                            continue;
                        }
                    }
                }

                if (!questionHasBeenAnswered)
                {
                    poi.PoiCategory = PoiAndLayerCategory.Unanswered;
                    continue;
                }


                if (questionRight)
                {
                    poi.PoiCategory = PoiAndLayerCategory.QuestionRight;
                }
                else
                {
                    poi.PoiCategory = PoiAndLayerCategory.QuestionWrong;
                }
            }
        }

        /// <summary>
        /// Sets PoiCategory on the in-memory Poi objects of the layer; nothing is saved to the
        /// store.
        /// </summary>
        private async Task SetPoiCategoriesLocal(Layer layer)
        {
            // Filter only sets with base templates
            foreach (Poi poi in layer.Pois)
            {
                // POIs without question templates keep whatever category they already had.
                if (!poi.Templates.TemplatesHaveQuestionTemplate())
                {
                    continue;
                }
                List<BaseTemplate> questionTemps = poi.Templates.Where(c => c.TemplateIsQuestionTemplate()).ToList();

                bool questionRight = true;
                bool questionHasBeenAnswered = true;

                foreach (var questionTemplate in questionTemps)
                {
                    if (questionTemplate.TemplateId == TemplateId.MultiplePhotoQuestion)
                    {
                        string photoQuestionId = questionTemplate.Records?.FirstOrDefault(n => n.Field == TemplateField.Id)?.Content;
                        // Photo questions affect only whether the POI counts as answered, never
                        // whether it counts as right or wrong.
                        bool photoExists = await QuestionHasBeenAnswered(photoQuestionId, _appSettings.GameCode);
                        if (!photoExists)
                            questionHasBeenAnswered = false;

                    }
                    else
                    {

                        // Extracts the multiple-choice or fillInBlank question object
                        string questionObject = questionTemplate.Records?.FirstOrDefault(n => n.Field == TemplateField.QuestionText)?.Content;
                        // A missing or malformed question record throws here, and
                        // SetPoiQuestionCategories wraps that error in a LogicException.
                        AnswerBindableObject answerObject = (JsonConvert.DeserializeObject<List<AnswerBindableObject>>(questionObject)).First();

                        Guid questionId = answerObject.QuestionId;

                        bool exists = await QuestionHasBeenAnswered(questionId.ToString(), _appSettings.GameCode);

                        if (exists)
                        {
                            // Correctness is read from the stored row's CorrectAnswer, which is
                            // only looked up after the question is known to be answered.
                            bool right = await QuestionRight(questionId.ToString(), _appSettings.GameCode);
                            if (!right)
                                questionRight = false;
                        }
                        else
                        {
                            questionHasBeenAnswered = false;
                            // This skips only the rest of the current template; the POI's
                            // remaining templates are still checked.
                            continue;
                        }
                    }
                }

                // Unanswered takes precedence over wrong. Example: one wrong answer plus one
                // unanswered question gives Unanswered.
                if (!questionHasBeenAnswered)
                {
                    poi.PoiCategory = PoiAndLayerCategory.Unanswered;
                    continue;
                }


                // All questions answered and all correct gives QuestionRight, while a single wrong
                // answer gives QuestionWrong.
                if (questionRight)
                {
                    poi.PoiCategory = PoiAndLayerCategory.QuestionRight;
                }
                else
                {
                    poi.PoiCategory = PoiAndLayerCategory.QuestionWrong;
                }
            }
        }

        //Gets wether an ar poi is done or not
        private async Task<bool> CheckIfArPoiIsDone(Poi poi)
        {
            // Looked up by primary key. A POI with no local row counts as not done.
            PoiEntity poiEntity = await _localDataContext.FindByPrimaryKey<PoiEntity>(poi.Id);

            return poiEntity?.Opened ?? false;
        }

        private async Task<bool> QuestionRight(string questionId, string gameCode)
        {
            // Reads the first stored row for this question and game.
            AnswerEntity answer = (await _localDataContext.GetAll<AnswerEntity>()).FirstOrDefault<AnswerEntity>(c => c.QuestionId.Equals(questionId) && c.GameId.Equals(gameCode));

            return answer.CorrectAnswer;
        }
    }
}
