/*
 * Contract for quiz answers within a game. It saves an answer with its correctness and points,
 * reads answers back per game, and reports points both as a total string and as an int. It also
 * sends answers that have not yet been delivered, checks templates for answered questions and
 * uploads answer photos. Finally it restores quiz progression for a layer, with an AR-game variant
 * that returns a bool, and resets the game.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Settings;
using LayersDTO;
using LayersDTO.Templating;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public interface IAnswerLogic
    {
        Task SaveAnswer(string questionId, string answerId, bool correctAnswer, int givenPoints, string givenAnswer = null, string url = null);
        Task<List<AnswerEntity>> GetAllAnswersAsync(string GameId);
        Task<string> PointsOfTotalAsync(string GameId);
        Task<int> CurrentPointsAsync(string GameId);
        Task SendUnsentAnswers();
        Task<bool> QuestionHasBeenAnswered(string questionId, string gameId);
        Task<AnswerEntity> GetCurrentAnswer(string questionId, string gameId);
        Task<bool> CheckIfQuestionHaveBeenAnswered(List<BaseTemplate> templates);
        Task<string> SendPhotoToBlobStorage(string photoName, IAppSettings settings);
        Task GetQuizProgression(QuizBindable quizSettings, Layer layer);
        Task<bool> GetQuizProgressionArGame(QuizBindable quizSettings, Layer layer);
        Task SetPoiQuestionCategories(Layer layer);
        Task ResetGame();
    }
}
