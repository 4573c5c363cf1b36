/*
 * Runs a photo assignment: the user takes or picks a photo. Submitting with any photo chosen
 * counts as a correct answer worth the template's Points, and submitting without one counts as
 * wrong. InitAsync fills Text, the image list and the question's position from the template. It
 * then asks AnswerLogic for a stored answer and, if there is one, restores the submitted state on
 * the main thread. OnTakePhotoTapped saves a new photo and sets ChosenPhoto, which drives
 * CurrentPhoto for display. The allreadySubmitted flag, shared by InitAsync and SubmitAnswer, lets
 * a submission upload and save only once, unless that attempt throws.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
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
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ImageAssignmentTemplateViewModel : BaseTemplateViewModel
    {
        private readonly AnswerLogic answerLogic;
        private readonly ITranslator _translator;
        private readonly IAppSettings _appSettings;
        private readonly IDialogs _dialogs;
        private readonly IPermissions _permissions;
        private string animation = null;

        public string Animation
        {
            get => animation;
            set => SetPropertyValue(ref animation, value);
        }

        private bool correctAnswer = false;
        public bool CorrectAnswer
        {
            get => correctAnswer;
            set => SetPropertyValue(ref correctAnswer, value);
        }

        private bool answerSubmitted;
        public bool AnswerSubmitted
        {
            get => answerSubmitted;
            set => SetPropertyValue(ref answerSubmitted, value);
        }

        private int questionIndex;

        private List<FileUrl> images = null;
        public List<FileUrl> Images
        {
            get => images;
            set => SetPropertyValue(ref images, value);
        }

        /// <summary>
        /// Stored in the template's Text field; InitAsync overwrites it from the Name or
        /// Description record.
        /// </summary>
        public string Text
        {
            get
            {
                return GetTemplateValue(TemplateField.Text);
            }
            set
            {
                SetTemplateValue(value, TemplateField.Text);
            }
        }

        private double heightOfGrid = 350;
        public double HeightOfGrid
        {
            get => heightOfGrid;
            set => SetPropertyValue(ref heightOfGrid, value);
        }
        /// <summary>
        /// 1-based position of this template's POI among the layer's question POIs, or 0 when the
        /// POI is not found.
        /// </summary>
        public int QuestionIndex
        {
            get => questionIndex;
            set => SetPropertyValue(ref questionIndex, value);
        }

        public string Points
        {
            get => GetTemplateValue(TemplateField.Points);
            set => SetTemplateValue(value, TemplateField.Points);
        }

        private bool hasImages;
        public bool HasImages
        {
            get => hasImages;
            set => SetPropertyValue(ref hasImages, value);
        }

        private string answerFeedbackImage = null;
        public string AnswerFeedbackImage
        {
            get => answerFeedbackImage;
            set => SetPropertyValue(ref answerFeedbackImage, value);
        }

        private string answerFeedbackText = null;
        /// <summary>
        /// Can show also text in order to give the user an extended feedback to the answer given.
        /// </summary>
        public string AnswerFeedbackText
        {
            get => answerFeedbackText;
            set => SetPropertyValue(ref answerFeedbackText, value);
        }

        private bool playAnimation;
        public bool PlayAnimation
        {
            get => playAnimation;
            set => SetPropertyValue(ref playAnimation, value);
        }

        private float progress = 0;

        public float Progress
        {
            get => progress;
            set => SetPropertyValue(ref progress, value);
        }

        private double opacityPoints = 0;

        public double OpacityPoints
        {
            get => opacityPoints;
            set => SetPropertyValue(ref opacityPoints, value);
        }
        private ObservableRangeCollection<AnswerBindableObject> answers;
        public ObservableRangeCollection<AnswerBindableObject> Answers
        {
            get => answers;
            set => SetPropertyValue(ref answers, value);
        }

        private bool submitAnswerVisible = false;
        public bool SubmitAnswerVisible
        {
            get => submitAnswerVisible;
            set => SetPropertyValue(ref submitAnswerVisible, value);
        }

        private Photo chosenPhoto;
        public Photo ChosenPhoto
        {
            get => chosenPhoto;
            set
            {
                SetPropertyValue(ref chosenPhoto, value);
                // CurrentPhoto passes through null before the new source is set, so it changes
                // twice on each assignment. Clearing ChosenPhoto leaves it null.
                CurrentPhoto = null;
                CurrentPhoto = value?.ImageSource;
            }
        }

        private ImageSource currentPhoto;

        public ImageSource CurrentPhoto
        {
            get => currentPhoto;
            set => SetPropertyValue(ref currentPhoto, value);
        }

        /// <summary>
        /// Each read builds a new command object around OnTakePhotoTapped.
        /// </summary>
        public IAsyncDelegateCommand TakePhotoCommand => new AsyncDelegateCommand(OnTakePhotoTapped);
        public IAsyncDelegateCommand SubmitAnswerCommand { get; set; }
        public ImageAssignmentTemplateViewModel(
            ITranslator translator,
            ILocalDataContext localDataContext,
            IAppSettings appSettings,
            IDialogs dialogs,
            IPermissions permissions)
        {
            _translator = translator;
            _appSettings = appSettings;

            _dialogs = dialogs;
            _permissions = permissions;

            // AnswerLogic is built from the same translator, local data context and settings. It
            // looks up, uploads and saves answers below.
            answerLogic = new AnswerLogic(translator,
                localDataContext,
                appSettings
            );

            SubmitAnswerCommand = new AsyncDelegateCommand<bool?>(SubmitAnswer);
        }

        /// <summary>
        /// Set once an answer is being saved or has been restored, so later submits save nothing new.
        /// </summary>
        private bool allreadySubmitted = false;

        public async Task InitAsync()
        {
            QuestionIndex = IndexOfQuestion();
            Images = new List<FileUrl>();
            try
            {
                // ToList copies the records, so the loop enumerates a snapshot even if setting
                // Text changes Template.Records. Name and Description both write Text, so
                // whichever comes later in the record order wins.
                foreach (var record in Template.Records.ToList())
                {
                    if (record.Field == TemplateField.Name)
                    {
                        Text = record.Content;
                    }
                    else if (record.Field == TemplateField.Description)
                    {
                        Text = record.Content;
                    }
                    else if (record.Field == TemplateField.Images)
                    {
                        // The Images record holds a JSON array of URL strings, and the offline
                        // check runs once per such record. Offline, each URL is converted and
                        // loaded from local storage for the layer id; online, it is kept as is.
                        var urls = JsonConvert.DeserializeObject<List<string>>(record.Content);
                        var isOffline = await Template.Layer.IsOffline();
                        if (isOffline)
                        {
                            foreach (var url in urls)
                            {
                                Images.Add(new FileUrl()
                                {
                                    UrlString = DependencyService.Get<ISaveAndLoad>().LoadFile(url.ConvertUrl(), Template.Layer.Id)
                                });
                            }
                        }
                        else
                        {
                            urls.ForEach(c => Images.Add(new FileUrl() { UrlString = c }));
                        }
                    }
                }
                HasImages = Images.Count > 0;
                // Without images the grid shrinks from 350 to 44.
                HeightOfGrid = HasImages ? 350 : 44;


                // The answer is looked up by the template's Id field and the current game code. If
                // the lookup task faults, reading r.Result throws, and the awaited continuation
                // carries the error to the outer catch.
                await answerLogic.GetCurrentAnswer(GetTemplateValue(TemplateField.Id), _appSettings.GameCode).ContinueWith(r =>
                {
                    if (r.Result != null)
                    {
                        // The flag is set on the continuation's thread before the UI update is
                        // queued, so a submit made after InitAsync returns saves nothing new.
                        allreadySubmitted = true;
                        // Fire-and-forget on the main thread: InitAsync can finish before the
                        // restored state is set, and errors are only reported.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                // The stored answer's AnswerText is matched against saved photo
                                // names; without a match ChosenPhoto becomes null. A restored
                                // answer is always shown as correct. If Points is not an integer,
                                // int.Parse throws and the three flags below stay unset.
                                var photo = (await FileHelper.GetPhotosFromStorage()).FirstOrDefault(c => c.Name.Equals(r.Result.AnswerText));
                                ChosenPhoto = photo;
                                AnswerFeedbackText = _translator.Get("TheAnswerIsCorrect");
                                Progress = 0;
                                OpacityPoints = 0;
                                var pointsForAnswer = int.Parse(GetTemplateValue(TemplateField.Points));
                                CorrectAnswer = true;
                                AnswerSubmitted = true;
                                SubmitAnswerVisible = true;
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                            }
                        });
                    }
                    else
                    {
                        AnswerSubmitted = false;
                    }
                });

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public override async void OnDisappearing()
        {
            base.OnDisappearing();

            // Only on Android, leaving this page re-runs OnAppearing of the shared layers view
            // model from CoreInit. The method is async void, so its caller does not wait for that
            // work and gets no errors from it.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                await CoreInit.LayersViewModelInstance.OnAppearing();
            }
        }

        private int IndexOfQuestion()
        {
            var questions = GetQuestionPois();
            // FindIndex gives -1 when the POI is not among the questions, so the index becomes 0.
            // A POI at position 2 gives 3.
            var activeIndex = questions.FindIndex(p => p.Id == Template.PoiId);
            return activeIndex + 1;
        }
        /// <summary>
        /// A POI counts as a question when any of its templates has a Name or Id record. The order
        /// of the layer's POIs is kept.
        /// </summary>
        private List<Poi> GetQuestionPois()
                    => Template.Layer.Pois
            .Where(p =>
                    p.Templates.Any(t =>
                        t.Records.Any(r =>
                            r.Field == TemplateField.Name ||
                            r.Field == TemplateField.Id)))
                    .ToList();

        private async Task SubmitAnswer(bool? onAppearing = false)
        {
            try
            {
                // Progress and the points opacity restart at 0 on every submit.
                Progress = 0;
                OpacityPoints = 0;
                // A non-integer Points value throws here, before any answer state changes. The
                // catch then reports it and clears the flag.
                var pointsForAnswer = int.Parse(GetTemplateValue(TemplateField.Points));

                // Any chosen photo is judged correct; its content is not checked.
                if (ChosenPhoto != null)
                {
                    AnswerFeedbackText = _translator.Get("TheAnswerIsCorrect");
                    AnswerSubmitted = true;
                    CorrectAnswer = true;
                    if (!allreadySubmitted)
                    {
                        // The flag is set before the first await, so a second tap during the
                        // upload finds it set and saves nothing.
                        allreadySubmitted = true;
                        // The upload returns the URL that is saved with the answer.
                        var url = await answerLogic.SendPhotoToBlobStorage(ChosenPhoto.Name, _appSettings);

                        Animation = "RocketHappyPng.json";

                        PlayAnimation = true;
                        // The first submission stores its answer with a fresh id.
                        await answerLogic.SaveAnswer(
                            GetTemplateValue(TemplateField.Id), Guid.NewGuid().ToString(), true,
                            pointsForAnswer,
                            ChosenPhoto.Name, url);
                    }
                }
                else
                {
                    AnswerFeedbackText = _translator.Get("TheAnswerIsWrong");
                    AnswerSubmitted = true;
                    CorrectAnswer = false;

                    if (!allreadySubmitted)
                    {
                        allreadySubmitted = true;
                        Animation = "RocketSadPng.json";

                        PlayAnimation = true;
                        // A wrong answer is saved with the points value, a null photo name and no
                        // URL.
                        await answerLogic.SaveAnswer(
                            GetTemplateValue(TemplateField.Id), Guid.NewGuid().ToString(), false,
                            pointsForAnswer,
                            ChosenPhoto?.Name, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the flag lets a later submit retry the upload and save after a failure,
                // including one that happened after the flag was set.
                allreadySubmitted = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Deletes the chosen photo's stored file and clears the selection, which also clears
        /// CurrentPhoto. With no photo chosen, chosenPhoto.Name throws.
        /// </summary>
        private async Task DeletePhoto(string photoId)
        {
            var chosenPhoto = this.ChosenPhoto;
            await FileHelper.DeleteFile(chosenPhoto.Name);
            ChosenPhoto = null;
        }

        /// <summary>
        /// Name of the last photo saved by OnTakePhotoTapped.
        /// </summary>
        private string PhotoName;

        private async Task OnTakePhotoTapped()
        {
            // IsBusy stays true through the action sheet, capture and saving. Both catch blocks
            // fall through to the reset at the end.
            IsBusy = true;

            try
            {
                await CrossMedia.Current.Initialize();

                var result = await _dialogs.ShowActionSheet(_translator.Get("Photo"), _translator.Get("Cancel"), null, _translator.Get("TakePhoto"), _translator.Get("ChoosePhoto"));

                var photoStream = await ObtainPhotoStream(result);

                if (photoStream != null)
                {
                    // The file is named from the current tick count, e.g. 638000000000000000.png,
                    // and SaveFile returns the name it used. Position is rewound to 0 after saving
                    // so the ImageSource reads the photo from its start.
                    var photoName = await FileHelper.SaveFile(string.Format("{0}.png", DateTime.Now.Ticks), photoStream);
                    PhotoName = photoName;
                    photoStream.Position = 0;
                    Photo newPhoto = new Photo
                    {
                        Name = photoName,
                        ImageSource = ImageSource.FromStream(() => photoStream)
                    };
                    ChosenPhoto = newPhoto;
                }

                // Set even when the sheet was cancelled and no photo was obtained, so a submit can
                // then record a wrong answer.
                SubmitAnswerVisible = true;
            }
            catch (MediaPermissionException)
            {
                // A media permission failure shows the no-access dialog and is not reported to App
                // Center.
                await _dialogs.ShowDialog(_translator.Get("NoAccess"), _translator.Get("NoCameraAccess"), null, "OK");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("PhotoCouldNotBeTakenMessage"), null, "OK");
            }

            IsBusy = false;
        }

        private async Task<Stream> ObtainPhotoStream(string result)
        {
            Stream photoStream = null;

            // The sheet's result is compared with the translated button labels, so both must come
            // from the same translator. Cancel or any other result yields null.
            if (result == _translator.Get("TakePhoto"))
            {
                photoStream = await PhotoHelper.TakePhoto(_dialogs, _translator, PhotoSize.Medium);
            }
            else if (result == _translator.Get("ChoosePhoto"))
            {
                photoStream = await PhotoHelper.ChoosePhoto(_dialogs, _translator, PhotoSize.Medium);
            }

            return photoStream;
        }
    }
}
