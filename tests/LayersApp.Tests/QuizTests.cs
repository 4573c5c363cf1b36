/*
 * Tests for quiz answers. Multiple choice, open and photo questions are scored on the device, kept
 * in the local answers table and sent to the service. A missing login or a stopped service delays
 * the send. OnPhone reads the local table through OfflineTests.Stored. OnService asks the service
 * for the logged-in user's answers to the three question ids. Soon polls a condition, because sent
 * flags are written after calls return. FirstQuestion opens the quiz without a login, so answers
 * stay unsent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersDTO;
using SelneNor.Core.Auth;
using Unity;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>Quizzes: multiple choice, open question and photo assignment, the answers kept and sent, the game's progress (A18).</summary>
    public class QuizTests
    {
        /// <summary>
        /// The questions whose stored answers are checked. OnService asks the service for these
        /// three only.
        /// </summary>
        const string MultipleChoice = "71000000-0000-4000-8000-000000000001", Photo = "71000000-0000-4000-8000-000000000003",
            Open = "71000000-0000-4000-8000-000000000004";

        /// <summary>The answers kept on the phone.</summary>
        static List<AnswerEntity> OnPhone() => OfflineTests.Stored<AnswerEntity>().ToList();

        /// <summary>The answers the service holds for the logged-in user.</summary>
        static IList<SelectedAnswer> OnService() => Task.Run(async () => await CoreInit.Container.Resolve<IServiceDataContext>().GetLayersService()
            .GetSelectedAnswers(await new AuthManager().GetTokenAsync(), new[] { MultipleChoice, Photo, Open })).Result;

        /// <summary>
        /// Polls up to 50 times, 100 ms apart, for about 5 s in all, then checks once more. A
        /// condition that turns true after 300 ms ends the loop at about the fourth check.
        /// </summary>
        static bool Soon(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
                System.Threading.Thread.Sleep(100);
            return condition();
        }

        /// <summary>The first question of the quiz, opened by a user who is not logged in.</summary>
        static TestPhone FirstQuestion()
        {
            // The layer's Use button raises the login prompt. Answering no lets play go on without
            // an account.
            var phone = DiscoverTests.Layers();
            phone.Do("tap \"Use Quiz De Bilt\"");
            Assert.Contains("-- Alert \"Send answers\" --\nYou need to log in to play a game.", phone.Screen);
            phone.Do("answer no");
            phone.Do("tap \"Open\"");
            return phone;
        }

        [Fact]
        public void PlayingTheQuizScoresEachAnswerAndFinishesTheGame()
        {
            // A temporary file the camera command returns as the photo.
            var picture = Path.GetTempFileName();
            File.WriteAllBytes(picture, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            var phone = AccountTests.NewAccount();
            phone.Do("tap 1");
            phone.Do("tap \"Use Quiz De Bilt\"");
            // Only the first question's pin shows. A pin is added as each one is answered: 2 pins,
            // then 3.
            Assert.Contains("Map (1 pins, 0 lines)", phone.Screen); // a game shows its first question only
            phone.Do("tap \"Open\"");
            Assert.Contains("== PoiCarouselPage > MutipleChoiceTemplate (modal) ==", phone.Screen);
            phone.Do("tap \"b. 1897\"");
            phone.Do("tap \"Submit answer\"");
            Assert.Contains("Label \"The answer is correct. Congratz!\"", phone.Screen);
            phone.Do("tap 2");
            Assert.Contains("Label \"Hoe heet het dorp dat zijn naam kreeg van het station uit 1863?\"", phone.Screen);
            phone.Do("type \"Entry\" Bilthoven");
            phone.Do("tap \"Submit answer\"");
            Assert.Contains("Label \"The answer is correct. Congratz!\"", phone.Screen);
            phone.Do("back");
            // The score label reads 15 after the first two correct answers.
            Assert.Contains("Label \"15\"", phone.Screen);
            Assert.Contains("Map (2 pins, 0 lines)", phone.Screen);

            phone.Do($"tap {phone.NumberAfter("Vraag 2: de afkorting")}");
            phone.Do("type \"Entry\" KNMI");
            phone.Do("tap \"Submit answer\"");
            phone.Do("tap 2");
            phone.Do("tap \"b. Meteorologisch\"");
            phone.Do("tap \"Submit answer\"");
            Assert.Contains("Label \"The answer is correct. Congratz!\"", phone.Screen);
            phone.Do("back");
            // No points popup appears before the photo assignment.
            Assert.DoesNotContain("PopOverPage", phone.Screen);
            Assert.Contains("Map (3 pins, 0 lines)", phone.Screen);

            phone.Do($"tap {phone.NumberAfter("Opdracht: de dorpspomp")}");
            Assert.Contains("Label \"Maak een foto van de oude dorpspomp.\"", phone.Screen);
            phone.Do("photo " + picture);
            phone.Do("tap \"Take a photo\"");
            phone.Do("answer Take a photo");
            phone.Do("tap \"Submit answer\"");
            Assert.Contains("Label \"The answer is correct. Congratz!\"", phone.Screen);
            phone.Do("back");
            // The "+45 points" popup appears once the photo assignment is answered.
            Assert.Contains("== PopOverPage (popup) ==\n[1] Tap \"+45 points\"", phone.Screen);

            var stored = OnService();
            // The service holds all three answers as correct, ordered by question id.
            Assert.Equal(new[] { (MultipleChoice, true), (Photo, true), (Open, true) }, stored.OrderBy(a => a.QuestionId).Select(a => (a.QuestionId, a.Correct)));
            // The photo answer was uploaded, and its Url points into the service's files.
            Assert.StartsWith("http://127.0.0.1:5080/files/", stored.Single(a => a.QuestionId == Photo).Url);
            // The local copies are flagged as sent only after a while, hence Soon.
            Assert.True(Soon(() => OnPhone().All(a => a.Sent)));
        }

        [Fact]
        public void AnswersWaitForALoginAndForTheService()
        {
            var phone = FirstQuestion();
            phone.Do("tap \"a. 1854\"");
            phone.Do("tap \"Submit answer\"");
            Assert.Contains("Label \"The answer is wrong.\"", phone.Screen);
            // Without a login the send is refused, and the answer stays unsent.
            Assert.False(OnPhone().Single().Sent); // 401: kept for later
            TestPhone.StopService();
            try
            {
                phone.Do("tap 2");
                phone.Do("type \"Entry\" Bilthoven");
                phone.Do("tap \"Submit answer\"");
                Assert.Contains("Label \"The answer is correct. Congratz!\"", phone.Screen);
            }
            finally
            {
                TestPhone.StartService();
            }
            // Both answers wait: one refused for the missing login, one made while the service was
            // down.
            Assert.Equal(2, OnPhone().Count(a => !a.Sent));

            // Creates an account, then sends the kept answers.
            Task.Run(() => CoreInit.Container.Resolve<IAccountLogic>().CreateAccount($"quiz-{Guid.NewGuid():N}@layers.test", "Sterk-Wachtwoord1", "Quiz Speler", new DateTime(1990, 5, 17))).Wait();
            Task.Run(() => CoreInit.Container.Resolve<IAnswerLogic>().SendUnsentAnswers()).Wait();
            Assert.True(Soon(() => OnPhone().All(a => a.Sent))); // the flags are written after the call returns
            // The service keeps each answer's own score: the wrong choice false, the open answer
            // true.
            Assert.Equal(new[] { (MultipleChoice, false), (Open, true) }, OnService().OrderBy(a => a.QuestionId).Select(a => (a.QuestionId, a.Correct)));
        }

        [Fact]
        public void TheFirstAnswerCountsAndAnEmptyAnswerIsNotTaken()
        {
            var phone = FirstQuestion();
            // A second submission to the same question is not taken. The stored answer is still
            // the first option's id.
            phone.Do("tap \"a. 1854\"");
            phone.Do("tap \"Submit answer\"");
            phone.Do("tap \"b. 1897\"");
            phone.Do("tap \"Submit answer\"");
            Assert.Contains("Label \"The answer is wrong.\"", phone.Screen);
            Assert.Equal("72000000-0000-4000-8000-000000000001", OnPhone().Single().AnswerId);

            phone.Do("tap 2");
            // Submitting an empty entry shows no result and stores nothing.
            phone.Do("tap \"Submit answer\"");
            Assert.DoesNotContain("The answer is", phone.Screen);
            Assert.Single(OnPhone());
            // Upper case is still judged correct.
            phone.Do("type \"Entry\" BILTHOVEN");
            phone.Do("tap \"Submit answer\"");
            Assert.Contains("Label \"The answer is correct. Congratz!\"", phone.Screen);
            // Saving again for the open question with other values changes nothing. The stored
            // answer keeps its first text and correctness, plus the current game code.
            Task.Run(() => CoreInit.Container.Resolve<IAnswerLogic>().SaveAnswer(Open, "72000000-0000-4000-8000-000000000005", false, 5, "Utrecht")).Wait();
            var open = OnPhone().Single(a => a.QuestionId == Open);
            Assert.Equal(("BILTHOVEN", true, CoreInit.Container.Resolve<IAppSettings>().GameCode), (open.AnswerText, open.CorrectAnswer, open.GameId));
        }

        [Fact]
        public void ResettingTheGameFromTheDetailClearsTheAnswers()
        {
            var phone = FirstQuestion();
            phone.Do("tap \"b. 1897\"");
            phone.Do("tap \"Submit answer\"");
            phone.Do("back");
            // One correct answer scores 10.
            Assert.Contains("Label \"10\"", phone.Screen);
            phone.Do($"tap {phone.NumberAfter("Label \"Quiz De Bilt\"")}"); // closes the layer
            phone.Do($"tap {phone.NumberAfter("Use Quiz De Bilt") + 1}"); // Info
            Assert.Contains("== LayerDetailPage (modal) ==", phone.Screen);
            // Opening the detail fetches the game again, so the login prompt returns.
            Assert.Contains("-- Alert \"Send answers\" --\nYou need to log in to play a game.", phone.Screen); // the game fetched again
            phone.Do("answer no");
            phone.Do($"tap {phone.Number("Use on the map") + 1}"); // the options icon beside it
            phone.Do("answer Reset game");
            Assert.Contains("Do you want to delete your progress?", phone.Screen);
            phone.Do("answer yes");
            // Resetting removes every local answer.
            Assert.Empty(OnPhone());
        }

        [Fact]
        public void ResettingTheGameRemovesAPhotoAnswersFile()
        {
            TestPhone.Start();
            var answers = CoreInit.Container.Resolve<IAnswerLogic>();
            // Writes a one-byte file into the data folder and gets back its name. Ticks keep the
            // names apart.
            var photo = Task.Run(() => FileHelper.SaveFile($"{DateTime.Now.Ticks}.png", new MemoryStream(new byte[] { 1 }))).Result;
            Task.Run(() => answers.SaveAnswer(Photo, Guid.NewGuid().ToString(), true, 30, photo)).Wait();
            Assert.True(File.Exists(Path.Combine(Phone.PlatformServices.DataFolder, photo)));
            // Resetting deletes the file named by the photo answer as well as the answer.
            Task.Run(() => answers.ResetGame()).Wait();
            Assert.False(File.Exists(Path.Combine(Phone.PlatformServices.DataFolder, photo)));
            Assert.Empty(OnPhone());
        }
    }
}
