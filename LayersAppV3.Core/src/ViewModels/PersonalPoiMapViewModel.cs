/*
 * Shows a user's personal messages on a map, turning the unread, read and sent message lists into
 * map pins and a matching carousel of PoiBindable items, filtered by the chosen MessageOption.
 * Pins and bindables are linked by an "Id-MessageType" string key kept in each pin's Tag, so every
 * lookup between them rebuilds that key. Selecting a pin, either by tapping it or by swiping the
 * carousel, highlights its icon, draws its radius circle and moves the carousel; the _switching
 * flag keeps these two paths from setting each other off. Opening a message marks a new one as
 * read, then pushes a modal carousel of its template pages. Geolocator position updates decide
 * whether each message can be opened.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Theme;
using LayersAppV3.Core.ViewModels.Templates;
using LayersAppV3.Core.ViewModels.PersonalPoi;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Xamarin.Forms.Internals;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace LayersAppV3.Core.ViewModels
{
    public class PersonalPoiMapViewModel : BaseViewModel
    {
        #region Private

        private readonly IPermissions _permissions;
        private readonly ITranslator _translator;
        private readonly IDialogs _dialogs;
        private readonly IPersonalPoiLogic _personalPoiLogic;
        private readonly IAppSettings _settings;

        private Pin _selectedPin;
        /// <summary>
        /// True while SelectPin runs. PinClickedCommand and the CarouselIndex setter skip selection
        /// while it is set, so a selection that changes CarouselIndex does not start a second
        /// SelectPin.
        /// </summary>
        private bool _switching;
        /// <summary>
        /// Default cell width, used until WidthOfPage is set.
        /// </summary>
        private double widthOfCell = 300;
        private double widthOfPage = 0;
        /// <summary>
        /// Last known user position, refreshed by PositionChanged or fetched on demand; it is
        /// passed to CanOpenPoi to decide whether a message can be opened.
        /// </summary>
        private Plugin.Geolocator.Abstractions.Position _userPosition;
        private MapStyle _currentMapStyle;

        #endregion

        #region Public

        public MapStyle CurrentMapStyle
        {
            get { return _currentMapStyle; }
            set { SetPropertyValue(ref _currentMapStyle, value); }
        }
        /// <summary>
        /// None of ComposedMessages, UnReadMessages or ReadMessages is assigned in this class;
        /// InitPins skips any of them that is null.
        /// </summary>
        public ObservableRangeCollection<LayersDTO.PersonalPoi> ComposedMessages { get; set; }
        public IAsyncDelegateCommand<PoiBindable> OpenPagesCommand { get; set; }
        public List<LayersDTO.PersonalPoi> UnReadMessages { get; set; }
        public List<LayersDTO.PersonalPoi> ReadMessages { get; set; }
        public ObservableCollection<Pin> Pins { get; set; }
        public ObservableCollection<Circle> Circles { get; set; }
        /// <summary>
        /// Invoked after a new message has been opened and moved from UnReadMessages to
        /// ReadMessages.
        /// </summary>
        public EventHandler RefreshCallBack { get; set; }

        private ObservableRangeCollection<PoiBindable> poiBindables;
        public ObservableRangeCollection<PoiBindable> PoiBindables
        {
            get => poiBindables;
            set
            {
                SetPropertyValue(ref poiBindables, value);
            }
        }

        #region Messages related

        public List<MessageOption> MessageOptions { get; set; }

        private MessageOption _selectedMessageOption;
        public MessageOption SelectedMessageOption
        {
            get => _selectedMessageOption;
            set
            {
                SetPropertyValue(ref _selectedMessageOption, value);
                // Changing the filter rebuilds the pins and the carousel. InitPins is started
                // without being awaited, so the setter returns before the rebuild finishes.
                InitPins();
            }
        }

        #endregion

        private bool showUserOnMap;
        public bool ShowUserOnMap
        {
            get => showUserOnMap;
            set
            {
                SetPropertyValue(ref showUserOnMap, value);
            }
        }

        private PoiBindable selectedPoi;
        public PoiBindable SelectedPoi
        {
            get => selectedPoi;
            set
            {
                SetPropertyValue(ref selectedPoi, value);
            }
        }

        /// <summary>
        /// A new Command is built each time this property is read. Taps are ignored while a
        /// selection is still in progress.
        /// </summary>
        public Command<PinClickedEventArgs> PinClickedCommand => new Command<PinClickedEventArgs>(args =>
        {
            if (!_switching)
                SelectPin(args.Pin);
        });

        public double WidthOfCell
        {
            get => widthOfCell;
            set { SetPropertyValue(ref widthOfCell, value); }
        }

        public double WidthOfPage
        {
            get => widthOfPage;
            set
            {
                // The cell width follows the page width minus 80, e.g. 400 gives 320. Only
                // bindables created later by InitPins pick up the new width.
                WidthOfCell = value - 80;
                SetPropertyValue(ref widthOfPage, value);
            }
        }

        private int carouselIndex;
        public int CarouselIndex
        {
            get => carouselIndex;
            set
            {
                SetPropertyValue(ref carouselIndex, value);
                // The bindable at the new index is turned into its pin key to find the pin, and
                // customMove is true so the camera animates to it. For example, Id "42" of type
                // Read gives "42-Read". Index -1 and out-of-range values are ignored.
                if (Pins.Count > value && value > -1 && !_switching)
                    SelectPin(Pins.FirstOrDefault(c => c.Tag.Equals(PoiBindables[value].Id + "-" + PoiBindables[value].MessageType.ToString())), true);
            }
        }

        private MapType _currentMapType;

        public MapType CurrentMapType
        {
            get => _currentMapType;
            set => SetPropertyValue(ref _currentMapType, value);
        }

        /// <summary>
        /// Request objects the map binds to, so the view model can move or animate the camera.
        /// </summary>
        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();
        public AnimateCameraRequest AnimateCameraRequest { get; } = new AnimateCameraRequest();

        #endregion

        #region Constructor

        public PersonalPoiMapViewModel
            (IPermissions permissions,
            ITranslator translator,
            IDialogs dialogs,
            IPersonalPoiLogic personalPoiLogic,
            IAppSettings settings)
        {
            _permissions = permissions;
            _translator = translator;
            _dialogs = dialogs;
            _personalPoiLogic = personalPoiLogic;
            _settings = settings;

            InitProperties();
            InitCommand();

            // Style and type are read from app settings through MapHelper, and the style lookup is
            // given this assembly.
            if (CurrentMapStyle is null)
                CurrentMapStyle = MapHelper.GetMapStyle(GetType().GetTypeInfo().Assembly, _settings);
            CurrentMapType = MapHelper.GetMapType(_settings);

            // Each position update runs PositionChanged, which refreshes whether each message can
            // be opened.
            CrossGeolocator.Current.PositionChanged += PositionChanged;
        }

        #endregion

        #region Overrides

        public override async Task OnAppearing()
        {
            // Pins are loaded only when none exist, so coming back to the page keeps the current
            // pins and selection.
            if (!Pins.Any())
            {
                await InitPins();

                var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
                ShowUserOnMap = status == PermissionStatus.Granted;

                if (status == PermissionStatus.Granted && !CrossGeolocator.Current.IsListening)
                {
                    // Listens with a minimum interval of 15 seconds and a minimum distance of 20,
                    // with heading included.
                    await CrossGeolocator.Current.StartListeningAsync(new TimeSpan(0, 0, 15), 20, true);

                }

                if (CrossGeolocator.Current.IsListening)
                {
                    // Falls back to the last known location if no position event has arrived yet.
                    if (_userPosition is null)
                        _userPosition = await CrossGeolocator.Current.GetLastKnownLocationAsync();
                }
            }
        }

        #endregion

        #region inits

        private void InitProperties()
        {
            Pins = new ObservableCollection<Pin>();
            Circles = new ObservableCollection<Circle>();
            PoiBindables = new ObservableRangeCollection<PoiBindable>();

            MessageOptions = new List<MessageOption>{
                new MessageOption{ Name = _translator.Get("AllMessages"), MessagePoiType = MessagePoiType.All},
                new MessageOption{ Name = _translator.Get("NewMessages"), MessagePoiType = MessagePoiType.NewMessage},
                new MessageOption{ Name = _translator.Get("ReadMessages"), MessagePoiType = MessagePoiType.Read},
                new MessageOption{ Name = _translator.Get("SentMessages"), MessagePoiType = MessagePoiType.Sent},
            };
            SelectedMessageOption = MessageOptions.FirstOrDefault();
        }

        private void InitCommand()
        {
            OpenPagesCommand = new AsyncDelegateCommand<PoiBindable>(OpenPages);
        }

        private async Task InitPins()
        {
            // ClearSelection must run before PoiBindables is cleared, because it looks up the
            // selected pin's bindable to restore the unselected icon.
            ClearSelection();
            Pins?.Clear();
            PoiBindables?.Clear();
            SelectedPoi = null;
            _selectedPin = null;

            try
            {
                // Bindables are gathered in a local collection. MapHelper adds a pin to Pins for
                // each message and returns the matching bindables, which replace the bound
                // collection in one range add.
                var poiBindables = new ObservableRangeCollection<PoiBindable>();

                // Filter rules: All shows all three lists, and each other option shows only its
                // own list.
                if (UnReadMessages != null &&
                    (SelectedMessageOption.MessagePoiType == MessagePoiType.All ||
                     SelectedMessageOption.MessagePoiType == MessagePoiType.NewMessage))
                    {
                        poiBindables.AddRange(MapHelper.ShowPinsOnMapReturnPoiBindablesMessages(UnReadMessages, Pins, OpenPagesCommand, MessagePoiType.NewMessage), NotifyCollectionChangedAction.Add);
                    }

                if (ReadMessages != null &&
                    (SelectedMessageOption.MessagePoiType == MessagePoiType.All ||
                     SelectedMessageOption.MessagePoiType == MessagePoiType.Read))
                    {
                        poiBindables.AddRange(MapHelper.ShowPinsOnMapReturnPoiBindablesMessages(ReadMessages, Pins, OpenPagesCommand, MessagePoiType.Read), NotifyCollectionChangedAction.Add);
                    }

                if (ComposedMessages != null &&
                    (SelectedMessageOption.MessagePoiType == MessagePoiType.All ||
                     SelectedMessageOption.MessagePoiType == MessagePoiType.Sent))
                    {
                        // ComposedMessages is an ObservableRangeCollection, so it is copied into a
                        // List for MapHelper.
                        poiBindables.AddRange(MapHelper.ShowPinsOnMapReturnPoiBindablesMessages(ComposedMessages.ToList(), Pins, OpenPagesCommand, MessagePoiType.Sent), NotifyCollectionChangedAction.Add);
                    }

                // Copies the current cell width onto every new bindable before it is shown.
                poiBindables.ForEach(c => c.WidthOfCell = WidthOfCell);

                PoiBindables?.Clear();

                // The carousel order is by DateFrom, earliest first, whatever the list each
                // message came from.
                PoiBindables?.AddRange(poiBindables.OrderBy(c => c.DateFrom).ToList(), NotifyCollectionChangedAction.Add);
            }
            catch (Exception ex)
            {
                // A failure is logged, and the method goes on with whatever pins were added before
                // it.
                Crashes.TrackError(ex);
            }

            await Task.Run(async () =>
            {
                // The distance check runs on the main thread because it updates bound bindables.
                await MainThread.InvokeOnMainThreadAsync(SetPoiDistances);
            });

            if (Pins.Any())
            {
                // Selects the pin of the first carousel item, which is the earliest by DateFrom,
                // then fits the map region around all pins.
                SelectPin(Pins.FirstOrDefault(IsFirstPoiPin));
                MoveToRegionRequest.MoveToRegion(MapHelper.GetPreviewAreaMapSpan(Pins, 0), true);
            }
        }

        public async Task SetPoiDistances()
        {
            if (_userPosition is null)
                _userPosition = await CrossGeolocator.Current.GetLastKnownLocationAsync();

            // The position may still be null here if none is known; it is passed to CanOpenPoi as
            // it is.
            PoiBindables?.ForEach(c => c.CanOpenPoi(_userPosition, _translator));
        }

        /// <summary>
        /// Removes the radius circle and gives the selected pin its unselected icon. Android uses a
        /// generic category view, while other platforms use a view per message type. _selectedPin
        /// is reset only when its bindable is found.
        /// </summary>
        public void ClearSelection()
        {
            Circles.Clear();
            if (_selectedPin != null)
            {
                SelectedPoi = null;
                var pin = PoiBindables.FirstOrDefault(c => c.Id + "-" + c.MessageType.ToString() == (string)_selectedPin.Tag);
                if (pin != null)
                {
                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                       _selectedPin.Icon = BitmapDescriptorFactory.FromView(ViewFactory.Instance.CreateView(new PoiViewViewModel(PoiAndLayerCategory._99_user_crossing, false)));
                    }
                    else
                    {
                       _selectedPin.Icon = BitmapDescriptorFactory.FromView(ViewFactory.Instance.CreateView(new PersonalPoiPoiViewModel(false, pin.MessageType)));
                    }

                    _selectedPin = null;
                }
            }
        }

        #endregion

        #region Methods

        private async Task OpenPages(PoiBindable poi)
        {
            // IsBusy keeps a second tap from opening a message while one is still being opened.
            if (IsBusy) 
                return;

            IsBusy = true;

            // Messages that CanOpenPoi marked as not openable, for example because the user is out
            // of range, are dropped without any feedback.
            if (!poi.OpenPossible)
            {
                IsBusy = false;
                return;
            }

            try
            {
                // Only new messages are reported to the logic layer as opened and moved to the
                // read list before their pages are shown.
                if (poi.MessageType == MessagePoiType.NewMessage)
                {
                    try
                    {
                        await _personalPoiLogic.OpenPoi(poi.Id);

                        LayersDTO.PersonalPoi message = UnReadMessages.FirstOrDefault(c => (c as Poi).Id == poi.Id);
                        if (message != null)
                        {
                            ReadMessages.Add(message);
                            UnReadMessages.Remove(message);
                            // The type changes here, so its pin's Tag, which was created with
                            // NewMessage, is updated to the bindable's new "Id-Type" key.
                            var oldTag = poi.Id + "-" + poi.MessageType.ToString();
                            // The type changes here, so the carousel now shows this item as read
                            // and later key lookups use "Id-Read".
                            poi.MessageType = MessagePoiType.Read;
                            var messagePin = Pins.FirstOrDefault(c => oldTag.Equals(c.Tag));
                            if (messagePin != null)
                                messagePin.Tag = poi.Id + "-" + poi.MessageType.ToString();
                        }

                        RefreshCallBack.Invoke(null, EventArgs.Empty);

                    }
                    catch (Exception e)
                    {
                        // A failure while marking the message read is logged, and its templates
                        // are still fetched.
                        Crashes.TrackError(e);
                    }

                }

                var templates = await _personalPoiLogic.GetTemplates(poi.Id);
                // A new carousel view model is resolved from the container for each open.
                var vm = (PoiCarouselViewModel)CoreInit.Container.Resolve(typeof(PoiCarouselViewModel));

                if (templates != null)
                {
                    vm.Templates = templates.ToList();
                    // Page numbers start at 1, e.g. three templates get Index 1, 2 and 3, each
                    // with TotalPages 3. The sender's image and name are copied onto every page.
                    vm.Templates.ForEach(c => c.Index = vm.Templates.IndexOf(c) + 1);
                    vm.Templates.ForEach(c => c.TotalPages = vm.Templates.Count);
                    vm.Templates.ForEach(c =>
                    {
                        c.ProfileUrl = poi.ImageUrl;
                        c.SenderName = poi.UserNameFrom;
                    });
                    await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
                }
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                // Errors raised as LogicException are shown in a dialog with their own title and
                // message.
                await _dialogs.ShowDialog(e.Title, e.Message, null, "OK");
            }

            IsBusy = false;
        }

        private async Task SelectPin(Pin pin, bool customMove = false)
        {
            // Selecting the pin that is already selected does nothing and leaves _switching
            // untouched.
            if (_selectedPin == pin)
            {
                System.Console.WriteLine("same");
                return;
            }

            _switching = true;

            ClearSelection();

            _selectedPin = pin;

            if (_selectedPin != null)
            {
                // Finds the carousel item for the tapped pin through the "Id-Type" key in its Tag.
                SelectedPoi = PoiBindables.FirstOrDefault(c => c.Id + "-" + c.MessageType.ToString() == (string)_selectedPin.Tag);

                // The analytics event is sent on a background task and is not awaited.
                _ = Task.Run(() => Analytics.TrackEvent("Personal message Selected", new Dictionary<string, string> { { "Poi ID", SelectedPoi.Id }, { "Title",  SelectedPoi.Title} }));

                // With no matching bindable, the selection stops here. The new pin stays in
                // _selectedPin but gets no highlight or circle.
                if (SelectedPoi == null)
                {   
                    _switching = false;
                    return;
                }
                    

                // Rechecks whether the message can be opened when a position is known.
                if (_userPosition != null)
                    SelectedPoi.CanOpenPoi(_userPosition, _translator);

                // A circle is drawn only for a positive radius, which is taken in meters.
                if (SelectedPoi.Radius > 0)
                {
                    var circle = new Circle
                    {
                        IsClickable = false,
                        Center = new Xamarin.Forms.GoogleMaps.Position(SelectedPoi.Position.Latitude, SelectedPoi.Position.Longitude),
                        StrokeColor = Color.FromHex(Colors.POI_STROKE),
                        StrokeWidth = 2,
                        FillColor = Color.FromHex(Colors.POI_FILL),
                        Radius = Distance.FromMeters(SelectedPoi.Radius)
                    };

                    Circles.Add(circle);
                }

                // Setting CarouselIndex while _switching is true moves the carousel without
                // starting SelectPin again.
                CarouselIndex = PoiBindables.IndexOf(c => c.Id == SelectedPoi.Id && c.MessageType == SelectedPoi.MessageType);
                DependencyService.Get<IHapticFeedBack>().VibrateMedium();

                if (Device.RuntimePlatform.Equals("Android"))
                {
                   pin.Icon = BitmapDescriptorFactory.FromView(ViewFactory.Instance.CreateView(new PoiViewViewModel(PoiAndLayerCategory._99_user_crossing, true)));
                }
                else
                {
                   pin.Icon = BitmapDescriptorFactory.FromView(ViewFactory.Instance.CreateView(new PersonalPoiPoiViewModel(true, SelectedPoi.MessageType)));
                }

                if (customMove)
                {
                   await AnimateCameraRequest.AnimateCamera(CameraUpdateFactory.NewPosition(pin.Position),
                                                            TimeSpan.FromMilliseconds(200));
                }
            }
            // On Android, _switching stays set for one more second, so taps and carousel changes
            // during that second are ignored.
            if (Device.RuntimePlatform.Equals("Android")) await Task.Delay(1000);
            _switching = false;
        }

        /// <summary>
        /// Matches the pin whose Tag equals the key of the first carousel item. With no items, the
        /// key becomes "-".
        /// </summary>
        private bool IsFirstPoiPin(Pin c) => c.Tag.Equals(PoiBindables.FirstOrDefault()?.Id + "-" + PoiBindables.FirstOrDefault()?.MessageType.ToString());

        /// <summary>
        /// Stores the new position and rechecks every message, so openability follows the user as
        /// they move.
        /// </summary>
        private void PositionChanged(object sender, PositionEventArgs e)
        {
            _userPosition = e.Position;
            PoiBindables.ForEach(c => c.CanOpenPoi(e.Position, _translator));
        }

        #endregion
    }

    /// <summary>
    /// A filter choice for the map: a translated display name and the message type it shows.
    /// </summary>
    public class MessageOption
    {
        public string Name { get; set; }
        public MessagePoiType MessagePoiType { get; set; }
    }
}
