/*
 * Backs a layer's detail page: it holds one Layer and derives display state from it, including the
 * date flags, the styled HTML description and whether route length and duration exist. Commands
 * route user actions into the download, delete, share, reset-game and open-on-map flows. These
 * flows go through ILayersLogic, LayerDownloadModel and the dialogs, and failures are sent to
 * crash tracking and shown as translated dialogs. IsBusy starts true in the constructor, and
 * DownloadLayer refuses to run until OnAppearing clears it. On appearing, the page builds up to
 * five location previews. Opening on the map either pushes an AR page or hands the layer to the
 * shared layers view model and closes this modal.
 */
#nullable enable
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Xamarin.Forms.PlatformConfiguration;
using Device = Xamarin.Forms.Device;
using Polyline = Xamarin.Forms.GoogleMaps.Polyline;

namespace LayersAppV3.Core.ViewModels;

public class LayerDetailViewModel : BaseViewModel
{
    readonly ILayersLogic _layersLogic;
    readonly IAnswerLogic _answerLogic;
    readonly IConnectivity _connectivity;
    readonly IDialogs _dialogs;
    readonly ITranslator _translator;
    readonly IAppSettings _settings;
    /// <summary>
    /// Starts true. OpenOptionsMenu chooses the Delete or Download label from this flag, and
    /// DownloadLayer sets it to true while DeleteLayer sets it to false.
    /// </summary>
    private bool layerDownloaded = true;
    private bool showPreviewBindables;
    private ObservableCollection<PoiBindable>? previewBindables;
    private string? smallDescription;
    private string? descriptionHTML;
    private bool sameDay;
    private bool showDownloadProgress;
    private bool displayTime;
    private MapType _currentMapType;
    private bool durationAndLengthAvailable;
    private IAsyncDelegateCommand? opionsMenuCommand = null;
    public IAsyncDelegateCommand PopModalCommand { get; set; }
    public Command LoadMapLayerCommand { get; set; }
    public IAsyncDelegateCommand DownloadLayerCommand { get; set; }
    public IAsyncDelegateCommand DeleteLayerCommand { get; set; }
    public Command<CachedImage> ImageSizeChangedCommand { get; set; }
    public Command<CachedImage> ImageViewCommand { get; set; }
    public ObservableCollection<Polyline> Polylines { get; set; }

    public bool LayerDownloaded
    {
        get => layerDownloaded;
        set => SetPropertyValue(ref layerDownloaded, value);
    }

    public bool ShowPreviewBindables
    {
        get => showPreviewBindables;
        set => SetPropertyValue(ref showPreviewBindables, value);
    }

    public ObservableCollection<PoiBindable>? PreviewBindables
    {
        get => previewBindables;
        set => SetPropertyValue(ref previewBindables, value);
    }

    public string? SmallDescription
    {
        get => smallDescription;
        set => SetPropertyValue(ref smallDescription, value);
    }

    public string? DescriptionHTML
    {
        get => descriptionHTML;
        set => SetPropertyValue(ref descriptionHTML, value);
    }

    public bool SameDay
    {
        get => sameDay;
        set => SetPropertyValue(ref sameDay, value);
    }

    public bool ShowDownloadProgress
    {
        get => showDownloadProgress;
        set => SetPropertyValue(ref showDownloadProgress, value);
    }

    public bool DisplayTime
    {
        get => displayTime;
        set => SetPropertyValue(ref displayTime, value);
    }

    public MapType CurrentMapType
    {
        get => _currentMapType;
        set => SetPropertyValue(ref _currentMapType, value);
    }

    public bool DurationAndLengthAvailable
    {
        get => durationAndLengthAvailable;
        set => SetPropertyValue(ref durationAndLengthAvailable, value);
    }

    private Layer? layer;
    public Layer? Layer
    {
        get => layer;
        set
        {
            // The backing field is assigned first so that FormatDate and SetHtmlStyle read the new
            // layer. Both must be non-zero: a route of 1200 m with 0 ms duration gives false.
            SetPropertyValue(ref layer, value);
            FormatDate();
            SetHtmlStyle();
            DurationAndLengthAvailable = value.RouteLengthMeters != 0 && value.DurationMilliseconds != 0;
        }
    }

    private string? formattedStartDate;
    public string? FormattedStartDate
    {
        get
        {
            // Built from Layer on every read. With SameDay true, a layer running from 09:00 to
            // 17:00 shows (09:00 - 17:00); otherwise it shows only (09:00).
            if (SameDay)
                return $"({Layer.StartDate:HH:mm} - {Layer.EndDate:HH:mm})";
            return $"({Layer.StartDate:HH:mm})";
        }
        set => SetPropertyValue(ref formattedStartDate, value);
    }

    private MapStyle? currentMapStyle;
    public MapStyle? CurrentMapStyle
    {
        get => currentMapStyle;
        set => SetPropertyValue(ref currentMapStyle, value);
    }

    private LayerDownloadModel? _layerDownloadModel;
    public LayerDownloadModel? LayerDownloadModel
    {
        get => _layerDownloadModel;
        set => SetPropertyValue(ref _layerDownloadModel, value);
    }

    public MoveToRegionRequest MoveToRegionRequest { get; } = new();
    public IAsyncDelegateCommand? OpionsMenuCommand
    {
        get => opionsMenuCommand;
        set => SetPropertyValue(ref opionsMenuCommand, value);
    }

    public IAsyncDelegateCommand ShareCommand { get; set; }

    /// <summary>
    /// A web page of the layer; the detail page opens it when one is set.
    /// </summary>
    public string WebpageLink { get; set; }

    public Task LoadWebLink() => Launcher.OpenAsync(WebpageLink);
    public ObservableCollection<Pin> Pins { get; set; }

    public LayerDetailViewModel(ILayersLogic layersLogic,
                                IAnswerLogic answerLogic,
                                IAppSettings settings,
                                ITranslator translator,
                                IDialogs dialogs,
                                IConnectivity connectivity,
                                LayerDownloadModel layerDownloadModel)
    {
        _layersLogic = layersLogic;
        _answerLogic = answerLogic;
        _connectivity = connectivity;
        LayerDownloadModel = layerDownloadModel;
        _dialogs = dialogs;
        _translator = translator;
        _settings = settings;
        PopModalCommand = new AsyncDelegateCommand(PopModal);
        ImageSizeChangedCommand = new Command<CachedImage>(ImageSizeChanged);
        LoadMapLayerCommand = new Command(() =>
        {
            // The load is fire-and-forget on a worker thread. LoadMap moves map and navigation
            // work onto the main thread itself, including the AR push.
            _ = Task.Run(async () => await LoadMap());
        });

        DownloadLayerCommand = new AsyncDelegateCommand(DownloadLayer);
        DeleteLayerCommand = new AsyncDelegateCommand(DeleteLayer);
        OpionsMenuCommand = new AsyncDelegateCommand(OpenOptionsMenu);
        ShareCommand = new AsyncDelegateCommand(ShareOptions);
        ImageViewCommand = new Command<CachedImage>(async image =>
        {
            // Reads the URI from the image source's UriProperty and passes its absolute form to
            // ViewImage.
            var uri = (Uri)image.Source.GetValue(UriImageSource.UriProperty);
            await ViewImage(uri.AbsoluteUri);
        });
        // Map style and map type both come from app settings through MapHelper; the style lookup
        // is also given the assembly that holds this type.
        if (CurrentMapStyle is null)
            CurrentMapStyle = MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly,
                _settings);
        Polylines = new ObservableCollection<Polyline>();
        CurrentMapType = MapHelper.GetMapType(_settings);
        // Stays true until OnAppearing, so the download command returns immediately before the
        // page has appeared.
        IsBusy = true;
    }

    async Task OpenOptionsMenu()
    {
        try
        {
            // The action sheet result is the text of the chosen button, so the branches below
            // match it against the same translated strings.
            var downloadOptionText = LayerDownloaded
                ? _translator.Get("DeleteLayer")
                : _translator.Get("DownloadLayer");
            var shareOptionText = _translator.Get("ShareLayer");

            // Game layers get a third option that resets game progress.
            var result = Layer!.IsGame
                ? await _dialogs.ShowActionSheet(_translator.Get("Options"),
                    _translator.Get("Cancel"), null,
                    shareOptionText, downloadOptionText,
                    _translator.Get("ResetGameOption"))
                : await _dialogs.ShowActionSheet(_translator.Get("Options"),
                    _translator.Get("Cancel"), null,
                    shareOptionText, downloadOptionText);

            if (result == _translator.Get("ResetGameOption"))
            {
                // The reset runs only when the confirmation returns true. A LogicException from it
                // is tracked and shown with its own title and message instead of reaching the
                // generic handler below.
                var answer = await _dialogs.ShowDialog(null,
                    _translator.Get("DeleteProgressQuestion"),
                    _translator.Get("Cancel"), "OK");
                if (answer)
                {
                    try
                    {
                        await _answerLogic.ResetGame();
                    }
                    catch (LogicException e)
                    {
                        Crashes.TrackError(e);
                        await _dialogs.ShowDialog(e.Title, e.Message);
                    }
                }
            }
            else if (result == _translator.Get("DownloadLayer"))
            {
                await DownloadLayer();
            }
            else if (result == _translator.Get("DeleteLayer"))
            {
                await DeleteLayer();
            }
            else if (result == shareOptionText)
            {
                await ShareOptions();
            }
        }
        catch (Exception exception)
        {
            // Any other failure in the menu flow is tracked with the layer id and shown as a
            // generic error.
            Dictionary<string, string> properties = new Dictionary<string, string>
            {
                {"LayerId", Layer?.Id!}
            };
            Crashes.TrackError(exception, properties);
            await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"),
                _translator.Get("SomethingWentWrongMessage"));
        }
    }

    private async Task DownloadLayer()
    {
        // This guard stops a second download from overlapping a running one, and it also blocks
        // downloads before OnAppearing has cleared the initial busy state.
        if (IsBusy)
            return;

        LogDownloadLayer();

        IsBusy = true;
        try
        {
            // The download has two stages. First the logic layer returns the layer; a null result
            // means offline and becomes a LogicException that the handler below shows. Then
            // LayerDownloadModel downloads the content and returns the updated layer. Progress is
            // shown only for this second stage, and each assignment to Layer reruns the setter's
            // derived state.
            Layer = await _layersLogic.DownloadLayer(Layer!.Id, true, true, false, layer?.GameId) ?? throw new LogicException(null, _translator.Get("CantDownloadWhileOffline"));
            ShowDownloadProgress = true;
            Layer = await LayerDownloadModel!.DownloadLayer(Layer);
            LayerDownloaded = true;
        }
        catch (AggregateException e)
        {
            // AggregateException is caught first and reported as a partial download failure.
            // LogicException shows its own message, and everything else gets the generic message.
            // The finally block resets both flags on every path.
            var properties = new Dictionary<string, string>
            {
                {"LayerId", Layer?.Id!}
            };
            Crashes.TrackError(e, properties);
            await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"),
                _translator.Get("SomeDownloadsFailed"));
        }
        catch (LogicException e)
        {
            var properties = new Dictionary<string, string>
            {
                {"LayerId", Layer?.Id!}
            };
            Crashes.TrackError(e, properties);
            await _dialogs.ShowDialog(e.Title, e.Message);
        }
        catch (Exception exception)
        {
            var properties = new Dictionary<string, string>
            {
                {"LayerId", Layer?.Id!}
            };
            Crashes.TrackError(exception, properties);
            await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"),
                _translator.Get("SomethingWentWrongMessage"));
        }
        finally
        {
            IsBusy = false;
            ShowDownloadProgress = false;
        }
    }

    private void LogDownloadLayer()
    {
        // The analytics event carries the layer id and the install id.
        var properties = new Dictionary<string, string>
        {
            {"LayerId", Layer.Id },
            {"DeviceId", CoreInit.InstallId }
        };
        Analytics.TrackEvent("Download Layer", properties);
    }

    private async Task DeleteLayer()
    {
        var deleteText = _translator.Get("Delete");
        // The delete text is passed as the sheet's destructive button. Cancel, or any other
        // response, leaves the method before anything changes.
        var response = await _dialogs.ShowActionSheet(
            _translator.Get("WillDeleteLayer"), _translator.Get("Cancel"), deleteText);

        if (response != deleteText)
            return;

        // Without a local copy there is nothing to delete, so the method returns before the busy
        // and progress flags are set.
        var localLayer = await _layersLogic.GetLocalLayer(Layer!);

        if (localLayer is null)
            return;

        IsBusy = true;
        ShowDownloadProgress = true;
        try
        {
            // After deletion the layer is reloaded. Online it is fetched again from the logic
            // layer; offline only the shared map is refreshed.
            await LayerDownloadModel!.DeleteLayer(localLayer);
            LayerDownloaded = false;
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
                await SetOnlineState();
            else
                await SetOfflineState();
        }
        catch (LogicException e)
        {
            Crashes.TrackError(e);
            await _dialogs.ShowDialog(e.Title, e.Message);
        }
        finally
        {
            IsBusy = false;
            ShowDownloadProgress = false;
        }
    }

    private async Task SetOnlineState()
    {
        // If the shared map control is currently showing this layer, it is initialised again with
        // the refreshed layer and its polylines are cleared.
        Layer = await _layersLogic.DownloadLayer(Layer!.Id, true, false, false, layer?.GameId);
        if (CoreInit.LayersViewModelInstance.MapControlModel.Layer?.Id == Layer.Id)
        {
            await CoreInit.LayersViewModelInstance.MapControlModel.InitLayer(Layer);
            CoreInit.LayersViewModelInstance.MapControlModel.Polylines.Clear();
        }
    }

    private async Task SetOfflineState()
    {
        // This does the same map refresh as the online path, but with the current Layer instead of
        // a newly fetched one.
        if (CoreInit.LayersViewModelInstance.MapControlModel.Layer?.Id == Layer!.Id)
        {
            await CoreInit.LayersViewModelInstance.MapControlModel.InitLayer(Layer);
            CoreInit.LayersViewModelInstance.MapControlModel.Polylines.Clear();
        }
    }

    public override void OnResume()
    {
        // On iOS the description header embeds the current TextColor resource, so it is rebuilt
        // here to pick up that value.
        SetHtmlStyle();
        base.OnResume();
    }
    
    private void ImageSizeChanged(CachedImage image)
    {
        // Caps displayed images at 250 units high; shorter images keep their size.
        if (image.Height > 250)
            image.HeightRequest = 250;
    }

    private void SetHtmlStyle()
    {
        if (Layer is null)
            return;
        var headStyle = "";
        // Only on iOS is a head with charset, font stylesheet and TextColor-based styles put
        // before the body. Other platforms get only the body-wrapped description.
        if (Device.RuntimePlatform == "iOS")
        {
            var hex = ((Color) Application.Current.Resources["TextColor"]).ToHex();
            headStyle = "<meta charset='UTF-8'>" +
                        "<link href='https://fonts.googleapis.com/css?family=Nunito&display=swap' rel='stylesheet'>" +
                        $"<style>body{{font-family: 'Nunito', sans-serif; font-size: 115%; color: {hex};}} " +
                        $"p {{ line-height: 1.6; font-family: 'Nunito', sans-serif; font-size: 16px; color: {hex}; }}" +
                        "</style>";
        }

        SmallDescription = Layer.ShortDescription;
        DescriptionHTML = headStyle + "<body>" + Layer.Description + "</body>";
    }

    public override async Task OnAppearing()
    {
        await base.OnAppearing();

        // Clearing IsBusy here enables the download command. Previews load only when none exist
        // yet (null or empty), so returning to the page does not rebuild them.
        IsBusy = false;
        SetHtmlStyle();
        if (PreviewBindables?.Any() != true)
            await SetLocationPreviewsAsync();
    }

    private async Task SetLocationPreviewsAsync()
    {
        // True when Pois is null, or when no POI has templates; All on an empty list also yields
        // true. A fuller download is tried in that case. If it fails, the current Layer is kept: a
        // LogicException is shown, and other errors are only tracked.
        if (Layer!.Pois?.All(p => p.Templates?.Any() != true) != false)
        {
            Layer? newLayer = null;
            try
            {
                newLayer = await _layersLogic.DownloadLayer(Layer!.Id, true, false, true, null);
            }
            catch (LogicException e)
            {
                await _dialogs.ShowDialog(e.Title, e.Message);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            if (newLayer is not null)
                Layer = newLayer;
        }

        // Sorting happens after the first five POIs are taken. Previews stay hidden for game and
        // AR game layers even when some exist.
        var newPreviews = GetPreviewBindables()
            .OrderBy(p => p.SortOrder)
            .ToObservableCollection();

        ShowPreviewBindables = !Layer.IsGame && !Layer.IsArGame && newPreviews?.Any() == true;
        PreviewBindables = newPreviews;
    }

    private IEnumerable<PoiBindable> GetPreviewBindables()
    {
        // Takes the first five POIs in list order. For example, sort orders 7,3,9,1,5,2 give
        // previews 1,3,5,7,9, and the POI with order 2 is left out.
        foreach (var poi in Layer.Pois?.Take(5) ?? Enumerable.Empty<Poi>())
        {
            var bindable = new PoiBindable
            {
                Id = poi.Id,
                Description = poi.Description,
                EndDate = poi.EndDate,
                HasPages = poi.Templates != null && poi.Templates.Any(),
                LayerId = poi.LayerId,
                Position = poi.Position,
                Radius = poi.Radius,
                QuestionAnswered= poi.QuestionAnswered,
                SortOrder= poi.SortOrder,
                StartDate= poi.StartDate,
                Title = poi.Title,
                TemplateCount= poi.TemplateCount,
                Templates= poi.Templates,
                PoiAvailability=poi.PoiAvailability,
                Type= poi.Type,
                PoiCategory= poi.PoiCategory,
                StartingSceneId= poi.StartingSceneId,
                GameThemed = poi.Type != PoiType.Pleb,
            };

            // Each bindable is yielded with its plain fields set. The image URL, template icons
            // and category icon are filled in afterwards on worker tasks, in no fixed order,
            // because the caller enumerates the whole sequence.
            yield return bindable;
            
            _ = Task.Run(() => bindable.ImageUrl = MapHelper.GetPoiImageUrl(poi));
            _ = Task.Run(() => bindable.TemplateIcons = MapHelper.GetTemplateIcons(poi.Templates).ToObservableCollection());
            _ = Task.Run(async () => bindable.CategoryIcon = await GetCategoryIconAsync(bindable.PoiCategory));
        }
    }

    private async Task<ImageSource> GetCategoryIconAsync(PoiAndLayerCategory poiCategory)
    {
        // Resolves the ISkiaPoi service through DependencyService. The returned source's factory
        // hands back the same stream on every call.
        var service = DependencyService.Get<ISkiaPoi>();
        var iconStream = await service.GetPoi(poiCategory, false);
        return ImageSource.FromStream(() => iconStream);
    }

    private void FormatDate()
    {
        // SameDay compares calendar dates only. DisplayTime is false only when the start is
        // exactly midnight and the end exactly 23:59:00: 00:00–23:59 hides times, while
        // 08:00–23:59 shows them. A missing start date yields a null time that differs from
        // midnight, so times are shown.
        if (Layer?.EndDate is null)
            return;
        
        if (Layer.EndDate is not null)
        {
            SameDay = Layer.StartDate?.Date == Layer.EndDate?.Date;
				
            DisplayTime = Layer.StartDate?.TimeOfDay != new TimeSpan(0,0,0) 
                          || Layer.EndDate?.TimeOfDay != new TimeSpan(23,59,0);
        }
    }

    public async Task LoadMap()
    {
        // Nothing happens for a layer without a POI list.
        if (Layer?.Pois is null)
            return;
        
        LogOpenLayerOnMap();
            
        IsBusy = true;

        try
        {
            // For an offline layer, the local copy replaces the current one before the AR check.
            if (await Layer.IsOffline())
                Layer = await _layersLogic.GetLocalLayer(Layer);
            // && binds tighter than ||, so this matches a non-null AR POI or any POI whose type is
            // ArSkiTrack. Null POIs never match.
            if (Layer.Pois.Any(c => c != null && c.Type == PoiType.Ar || c?.Type == PoiType.ArSkiTrack))
            {
                // Without AR support, the busy state is cleared and the map is not opened.
                var hasAr = await ArHelper.HasArSupport(_dialogs, _translator);
                if (!hasAr)
                {
                    IsBusy = false;
                    return;
                }

                // An online layer is fetched again before it is handed to the AR view model. The
                // view model is resolved from the container and initialised, and its page is
                // pushed modally on the main thread.
                if (!await Layer.IsOffline())
                {
                    Layer = await _layersLogic.DownloadLayer(Layer.Id, true, false, false, layer?.GameId);
                }

                ArMapViewModel vm = await CoreInit.Container.ResolveAsync<ArMapViewModel>();
                await vm.InitLayer(Layer);
                await MainThread.InvokeOnMainThreadAsync(async () =>
                    await Navigation.PushModalAsync(await ViewFactory.Instance.CreatePageAsync(vm)));
                IsBusy = false;
            }
            else if (Layer is not null)
            {
                // Game layers get their question categories set before the map opens. The modal is
                // popped before the shared view model loads the layer.
                if (Layer.IsGame)
                    await _answerLogic.SetPoiQuestionCategories(Layer);

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    CoreInit.LayersViewModelInstance.MapSharedBindable.MapActive = true;
                    CoreInit.LayersViewModelInstance.SearchListControl.CollectionViewYOffset= 0;
                    await Navigation.PopModalAsync();
                    await CoreInit.LayersViewModelInstance.LoadFromDetail(Layer);
                });
                
                
            }
        }
        catch (LogicException e)
        {
            var additionalData = new Dictionary<string, string>
            {
                { "LayerId", Layer?.Id! }
            };
            Crashes.TrackError(e, additionalData);
            await _dialogs.ShowDialog(e.Title, e.Message);
        }
        catch (Exception exception)
        {
            var additionalData = new Dictionary<string, string>
            {
                { "LayerId", Layer?.Id! }
            };
            Crashes.TrackError(exception, additionalData);
            await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"),
                _translator.Get("SomethingWentWrongMessage"));
        }

        // Reached after success, an early AR-branch completion or a caught error, so the busy
        // state always ends cleared.
        IsBusy = false;
    }

    private void LogOpenLayerOnMap()
    {
        // Records the layer id, name and install id whenever a layer is opened on the map from
        // this page.
        var properties = new Dictionary<string, string>
        {
            {"Id", Layer?.Id!},
            {"Name", Layer?.Name!},
            {"DeviceId", CoreInit.InstallId }
        };
        Analytics.TrackEvent("Open Layer Map from detail", properties);
    }

    private async Task AddRoute()
    {
        // Existing polylines are cleared before the null check, so a missing route still leaves no
        // stale lines. Each route is then added on the main thread.
        var routes = await MapHelper.GetRoute(Layer!.RouteJsonUrl);
        
        await MainThread.InvokeOnMainThreadAsync(() => Polylines.Clear());
        
        if (routes == null)
            return;
        
        foreach (var route in routes)
            await MainThread.InvokeOnMainThreadAsync(() => Polylines.Add(route));
    }

    private async Task ShareOptions()
    {
        string url = "";
        url = "https://share.example/";
        
        // For a layer with id abc, the link ends in Share/Layer/abc. A null Layer leaves the link
        // ending in Share/Layer/.
        url += "Share/Layer/" + Layer?.Id;
        
        var options = new ShareTextRequest
        {
            Uri = url,
            Title = _translator.Get("ShareLayerTitle"),
            Text = _translator.Get("ShareLayerMessage")
        };
        await Share.RequestAsync(options);
    }

    private async Task PopModal() => await Navigation.PopModalAsync();
}
