using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Models.CollectionObjects;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using ArObject = LayersAppV3.Core.Models.ArObject;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    /// <summary>
    /// The AR camera scene of one POI. The POI's templates are grouped into scenes by SceneId; a
    /// scene shows its AR objects and pickup items, plays its audio, shows its text and question,
    /// and on entering it hands out the coins and items of its item controllers. Tapping an object
    /// collects it when it is a pickup item and fires the scene's trigger on it, which may need
    /// items from the inventory first and then leads to another scene or to the end of the POI.
    /// Layer, PoiBindable and (from the AR map) QuizSettings are set before the page is shown.
    /// </summary>
    public class ArViewModel : BaseViewModel
    {
        private const int ItemFoundMilliseconds = 3000;

        private readonly ITranslator _translator;
        private readonly IDialogs _dialogs;
        private readonly IArLogic _arLogic;
        private readonly IInventoryLogic _inventoryLogic;
        private readonly ITransactionLogic _transactionLogic;
        private readonly ILogBookLogic _logBookLogic;
        private readonly IAnswerLogic _answerLogic;
        private readonly ILayersLogic _layersLogic;

        private List<BaseTemplate> _templates;
        private bool _showingScreenshot;

        private float _progress;
        private ArFeedback _arFeedback;
        private ArContentStatus _arContentStatus;
        private ArScene _currentScene;
        private bool _controlsVisible = true;
        private bool _animationsVisible = true;
        private ArHelp _arHelpType;
        private ArTextTemplateViewModel _arTextTemplateViewModel;
        private ArOpenQuestionTemplateViewModel _arOpenQuestionTemplateViewModel;
        private RequiredObject _requiredObject;
        private bool _itemFound;
        private ArPickupItemTemplateViewModel _item;

        public Layer Layer { get; set; }
        public PoiBindable PoiBindable { get; set; }
        public QuizBindable QuizSettings { get; set; }

        /// <summary>
        /// How much of the needed surface the camera has found, set by the AR view.
        /// </summary>
        public float Progress { get => _progress; set => SetPropertyValue(ref _progress, value); }

        public ArFeedback ArFeedback { get => _arFeedback; set => SetPropertyValue(ref _arFeedback, value); }

        /// <summary>
        /// Set by the AR view as it places the scene's objects and handles a tap; once they are
        /// placed the user is told to tap them.
        /// </summary>
        public ArContentStatus ArContentStatus
        {
            get => _arContentStatus;
            set
            {
                if (SetPropertyValue(ref _arContentStatus, value) && value == ArContentStatus.Spawned && ArFeedback == ArFeedback.Scanning)
                    ArFeedback = ArFeedback.TapObject;
            }
        }

        public ArScene CurrentScene { get => _currentScene; set => SetPropertyValue(ref _currentScene, value); }
        public bool ControlsVisible { get => _controlsVisible; set => SetPropertyValue(ref _controlsVisible, value); }
        public bool AnimationsVisible { get => _animationsVisible; set => SetPropertyValue(ref _animationsVisible, value); }
        public ArHelp ArHelpType { get => _arHelpType; set => SetPropertyValue(ref _arHelpType, value); }
        public ArTextTemplateViewModel ArTextTemplateViewModel { get => _arTextTemplateViewModel; set => SetPropertyValue(ref _arTextTemplateViewModel, value); }
        public ArOpenQuestionTemplateViewModel ArOpenQuestionTemplateViewModel { get => _arOpenQuestionTemplateViewModel; set => SetPropertyValue(ref _arOpenQuestionTemplateViewModel, value); }

        /// <summary>
        /// An item the trigger needs and the user has not got enough of yet; null hides the notice.
        /// </summary>
        public RequiredObject RequiredObject { get => _requiredObject; set => SetPropertyValue(ref _requiredObject, value); }

        public InventoryTransactionViewModel InventoryTransactionViewModel { get; } = new InventoryTransactionViewModel();

        public bool ItemFound { get => _itemFound; set => SetPropertyValue(ref _itemFound, value); }

        /// <summary>
        /// The pickup item just collected, shown while ItemFound is true.
        /// </summary>
        public ArPickupItemTemplateViewModel Item { get => _item; set => SetPropertyValue(ref _item, value); }

        /// <summary>
        /// Given by the AR view; stops its session.
        /// </summary>
        public ICommand StopCommand { get; set; }

        public IAsyncDelegateCommand<TriggerTemplateAction> ItemPressedCommand { get; }
        public IAsyncDelegateCommand ScreenshotCommand { get; }

        public ArViewModel(ITranslator translator, IDialogs dialogs, IArLogic arLogic, IInventoryLogic inventoryLogic,
            ITransactionLogic transactionLogic, ILogBookLogic logBookLogic, IAnswerLogic answerLogic, ILayersLogic layersLogic)
        {
            _translator = translator;
            _dialogs = dialogs;
            _arLogic = arLogic;
            _inventoryLogic = inventoryLogic;
            _transactionLogic = transactionLogic;
            _logBookLogic = logBookLogic;
            _answerLogic = answerLogic;
            _layersLogic = layersLogic;

            ItemPressedCommand = new AsyncDelegateCommand<TriggerTemplateAction>(action => Run(() => ItemPressed(action)));
            ScreenshotCommand = new AsyncDelegateCommand(TakeScreenshot);
        }

        /// <summary>
        /// Starts the POI's first scene; later appearances (after the screenshot preview) keep the
        /// scene the user is in.
        /// </summary>
        public override async Task OnAppearing()
        {
            _showingScreenshot = false;
            if (_templates != null)
                return;

            IsBusy = true;
            await Run(async () =>
            {
                _templates = (PoiBindable.Templates ?? await _layersLogic.DownloadTemplates(PoiBindable.Id)).ToList();

                var startScene = PoiBindable.StartingSceneId ?? _templates.FirstOrDefault(t => t.SceneId.HasValue)?.SceneId;
                if (startScene == null)
                {
                    await _dialogs.ShowDialog(_translator.Get("StartSceneMissing"), _translator.Get("StartSceneMissingMessage"), null, "OK");
                    await CloseModal();
                    return;
                }

                ArFeedback = ArFeedback.Scanning;
                ArHelpType = ArHelp.ShowButton;
                await LoadScene(startScene.Value);
            });
            IsBusy = false;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            if (!_showingScreenshot)
                StopCommand?.Execute(null);
        }

        /// <summary>
        /// Shows a failure to the user; the scene stays as it was.
        /// </summary>
        private async Task Run(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (LogicException e)
            {
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
            }
        }

        private async Task LoadScene(Guid sceneId)
        {
            var scene = new ArScene { Id = sceneId };
            var coins = new List<ArCoinsTransactionViewModel>();
            ArTextTemplateViewModel = null;
            ArOpenQuestionTemplateViewModel = null;
            RequiredObject = null;

            foreach (var template in _templates.Where(t => t.SceneId == sceneId))
            {
                switch (template.TemplateId)
                {
                    case TemplateId.ArLocationBasedCoordinates:
                    case TemplateId.ArLocationOnMarker:
                        var arTemplate = new ArTemplateViewModel(template);
                        scene.ArObjects.Add(await GetArObject(template, arTemplate.ArObjectId, false, arTemplate.AnimationIndex));
                        break;
                    case TemplateId.ArPickupItem:
                        var pickupItem = new ArPickupItemTemplateViewModel(template);
                        scene.ArObjects.Add(await GetArObject(template, pickupItem.ArObjectId, true, pickupItem.AnimationIndex));
                        break;
                    case TemplateId.Audio:
                        scene.AudioUrl = new ArAudioTemplateViewModel(template).AudioUrl;
                        break;
                    case TemplateId.Text:
                        ArTextTemplateViewModel = new ArTextTemplateViewModel(template)
                        {
                            CloseTextCommand = new Command(() => ArTextTemplateViewModel = null)
                        };
                        break;
                    case TemplateId.OpenQuestion:
                        ArOpenQuestionTemplateViewModel = new ArOpenQuestionTemplateViewModel(template)
                        {
                            GoToSceneCommand = new Command<SceneToEnd>(async sceneToEnd => await Run(() => GoToScene(sceneToEnd)))
                        };
                        break;
                    case TemplateId.ArItemController:
                        // A controller holds either coins or an amount of one AR item.
                        if (template.Records?.Any(r => r.Field == TemplateField.COINS) == true)
                            coins.Add(new ArCoinsTransactionViewModel(template) { SceneId = sceneId });
                        else
                            await CollectItems(new ArItemsTransactionViewModel(template));
                        break;
                }
            }

            if (coins.Any())
                await CollectCoins(coins);

            if (!string.IsNullOrEmpty(scene.AudioUrl))
                ArFeedback = ArFeedback.SoundOn;

            CurrentScene = scene;
        }

        private Task<ArObject> GetArObject(BaseTemplate template, string arObjectId, bool pickUpItem, int? animationIndex) =>
            _arLogic.GetArObject(new Guid(arObjectId), new Guid(template.Id), Layer.Id, template.TemplateReferenceId, pickUpItem, animationIndex, template.OfflineArUrls);

        /// <summary>
        /// The tapped object is named by its template, or by the template of an earlier scene
        /// that it was kept from. While this runs the AR view ignores taps; it is released at the
        /// end unless a new scene is being placed.
        /// </summary>
        private async Task ItemPressed(TriggerTemplateAction action)
        {
            try
            {
                if (CurrentScene == null || !Guid.TryParse(action?.TemplateId, out var pressedId))
                    return;

                var pressed = CurrentScene.ArObjects.FirstOrDefault(o => o.TemplateId == pressedId || o.TemplateIdRef == pressedId);
                if (pressed == null)
                    return;

                if (pressed.PickUpItem)
                    await CollectPickupItem(pressed);

                var trigger = _templates
                    .Where(t => t.SceneId == CurrentScene.Id && t.TemplateId == TemplateId.ArObjectTriggerId)
                    .Select(t => new ArTriggerViewModel(t))
                    .FirstOrDefault(t => t.TemplateRefId == pressed.TemplateId || (t.TemplateRefId.HasValue && t.TemplateRefId == pressed.TemplateIdRef));
                if (trigger == null || !await HasRequiredItems(trigger))
                    return;

                await GoToScene(new SceneToEnd(trigger.SceneTo, trigger.GoToEndAr));
            }
            finally
            {
                if (ArContentStatus == ArContentStatus.Action)
                    ArContentStatus = ArContentStatus.Spawned;
            }
        }

        /// <summary>
        /// A trigger without a required item always fires; one with a required item fires once the
        /// inventory holds enough of it, else the user is told what is still missing.
        /// </summary>
        private async Task<bool> HasRequiredItems(ArTriggerViewModel trigger)
        {
            var requiredItemId = trigger.RequiredPickupItem;
            if (!requiredItemId.HasValue || requiredItemId == Guid.Empty)
                return true;

            var requiredObject = await _arLogic.GetArObjectPickUpItem(requiredItemId.Value, Layer.Id);
            requiredObject = await _inventoryLogic.CheckRequiredItem(requiredObject, trigger.QuanityRequiredPickupItem, Layer, PoiBindable.Id);
            if (requiredObject.QuantityNotFoundYet <= 0)
                return true;

            RequiredObject = requiredObject;
            return false;
        }

        private async Task GoToScene(SceneToEnd sceneToEnd)
        {
            if (sceneToEnd.GoToEnd)
                await FinishPoi();
            else if (sceneToEnd.Id.HasValue)
                await LoadScene(sceneToEnd.Id.Value);
        }

        private async Task CollectPickupItem(ArObject pressed)
        {
            var template = _templates.First(t => Guid.TryParse(t.Id, out var id) && id == pressed.TemplateId);
            var pickupItem = new ArPickupItemTemplateViewModel(template) { ImageUrl = pressed.ImagePathOffline ?? pressed.ImageUrlOnline };
            var inventoryItem = new InventoryItem
            {
                Id = Guid.NewGuid(),
                TemplateId = pressed.TemplateId,
                ArItemId = pressed.Id,
                Quantity = 1,
                Name = pickupItem.Title,
                ImageUrl = pressed.ImageUrlOnline,
                OfflineImageUrl = pressed.ImagePathOffline,
                LayerId = Layer.Id
            };

            await _inventoryLogic.CollectItem(inventoryItem, Layer.Id);
            InventoryTransactionViewModel.AddItemToInventoryQueue(inventoryItem);
            _ = ShowFoundItem(pickupItem);
        }

        private async Task ShowFoundItem(ArPickupItemTemplateViewModel pickupItem)
        {
            Item = pickupItem;
            ItemFound = true;
            await Task.Delay(ItemFoundMilliseconds);
            ItemFound = false;
        }

        /// <summary>
        /// Gives or takes the controller's items once; entering the scene again changes nothing.
        /// </summary>
        private async Task CollectItems(ArItemsTransactionViewModel itemsTransaction)
        {
            try
            {
                var arObjectId = new Guid(itemsTransaction.ArObjectId);
                var urls = itemsTransaction.Template.OfflineArUrls ?? await _arLogic.GetArObjectOnlineUrls(arObjectId, Layer.Id);
                var arItem = await _arLogic.GetArObjectPickUpItem(arObjectId, Layer.Id);
                itemsTransaction.ObjectName = arItem.Name;
                itemsTransaction.OfflineImageUrl = arItem.ImageUrl;
                itemsTransaction.OnlineImageUrl = urls.ImageUrlObject?.Url;

                var inventoryItem = _inventoryLogic.CreateInventoryItemFromTemplate(itemsTransaction, Layer.Id);
                await _inventoryLogic.CollectItem(inventoryItem, Layer.Id);
                InventoryTransactionViewModel.AddItemToInventoryQueue(inventoryItem);
            }
            catch (LogicException)
            {
                // Already handed out on an earlier visit of this scene.
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Offline the coins are kept on the device and sent later by the transaction logic.
        /// </summary>
        private async Task CollectCoins(List<ArCoinsTransactionViewModel> coins)
        {
            try
            {
                await _transactionLogic.CollectCoins(coins, Layer.Id);
                foreach (var coin in coins)
                    InventoryTransactionViewModel.AddItemToInventoryQueue(new InventoryItem { Id = Guid.NewGuid(), ImageUrl = "coin.png", Quantity = coin.CoinsAmount });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Marks the POI done for the logbook and the game's progress, and closes the scene. The
        /// game is finished once every AR POI of the layer is done; the AR map counts the progress
        /// itself when it appears again.
        /// </summary>
        private async Task FinishPoi()
        {
            var poi = Layer.Pois?.FirstOrDefault(p => p.Id == PoiBindable.Id);
            if (poi != null)
            {
                poi.Templates ??= _templates;
                await _logBookLogic.FinishedPoi(poi);
            }

            if (QuizSettings != null)
            {
                var progress = new QuizBindable();
                await _answerLogic.GetQuizProgressionArGame(progress, Layer);
                var arPois = Layer.Pois?.Count(p => p.Type == PoiType.Ar) ?? 0;
                QuizSettings.Finished = arPois > 0 && progress.Progresion >= arPois;
            }

            await CloseModal();
        }

        /// <summary>
        /// Captures the scene without the buttons and overlays and opens it in the preview, where
        /// it can be saved or shared.
        /// </summary>
        private async Task TakeScreenshot()
        {
            ControlsVisible = false;
            AnimationsVisible = false;
            try
            {
                var screenshot = await Screenshot.CaptureAsync();
                using var png = await screenshot.OpenReadAsync(ScreenshotFormat.Png);
                using var imageData = new MemoryStream();
                await png.CopyToAsync(imageData);

                var vm = CoreInit.Container.Resolve<ScreenshotPreviewViewModel>();
                vm.ScreenshotResult = screenshot;
                vm.AndroidImageData = imageData.ToArray();
                await vm.Init();

                _showingScreenshot = true;
                await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
            }
            finally
            {
                ControlsVisible = true;
                AnimationsVisible = true;
            }
        }
    }
}
