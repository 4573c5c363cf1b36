/*
 * Exposes the user's app settings as bindable properties, and most setters write the new value
 * straight through to IAppSettings. The constructor loads stored values through InitProperties,
 * which uses the same setters and so writes each value back once, then builds the commands. On
 * platforms other than Android, the visibility of the location-always switch follows
 * SessionManager and is refreshed by a location manager event. The location-always toggle starts
 * an alert flow that is guarded by a trigger counter and a skip flag. Leaving the page reports the
 * current values to App Center Analytics.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Resources;
using AppTranslations = LayersAppV3.Core.Resources.Resources;
using LayersAppV3.Core.Settings;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private readonly IAppSettings _settings;
        private readonly ITranslator _translator;
        private bool _dynamicMapColor;
        private DisplayMode _displayMode;
        private bool _screenAlwaysOn;
        private bool _showLocationAlwaysSwitch;
        private bool showEducationLayers;
        /// <summary>
        /// Counts setter calls on LocationAlwaysToggled, capped at 2; calls made while it is below
        /// 2 are treated as initialization triggers and ignored.
        /// </summary>
        private int countTriggersAtInit;
        /// <summary>
        /// True while the location-always alert flow is running, so further toggle triggers during
        /// that time do not start a second alert.
        /// </summary>
        private bool skipLocationAlwaysTrigger;
        private bool _showArrows;
        private bool _automaticPoiOpening;
        private string _language;
        private KeyValuePair<DisplayMode, string> _selectedItem;
        private bool _isLoggedIn;

        public bool DynamicMapColor
        {
            get => _dynamicMapColor;
            set
            {
                // The field is updated for change notification first, then the value is written to
                // the store; the store write runs on every set, even when the value is unchanged.
                SetPropertyValue(ref _dynamicMapColor, value);
                _settings.DynamicMapColor = value;
            }
        }

        public DisplayMode DisplayMode
        {
            get => _displayMode;
            set
            {
                SetPropertyValue(ref _displayMode, value);
                _settings.DisplayMode = value;
            }
        }

        public bool ScreenAlwaysOn
        {
            get => _screenAlwaysOn;
            set
            {
                SetPropertyValue(ref _screenAlwaysOn, value);
                _settings.ScreenAlwaysOn = value;
            }
        }

        /// <summary>
        /// The constructor sets this only outside Android; on Android it keeps its default of
        /// false.
        /// </summary>
        public bool ShowLocationAlwaysSwitch
        {
            get => _showLocationAlwaysSwitch;
            set => SetPropertyValue(ref _showLocationAlwaysSwitch, value);
        }

        public bool ShowEducationLayers
        {
            get => showEducationLayers;
            set
            {
                SetPropertyValue(ref showEducationLayers, value);
                _settings.ShowEducationLayers = value;
            }
        }

        /// <summary>
        /// The getter always returns false, so the bound switch always reads as off and nothing
        /// here keeps the chosen value. Trace: the first set only raises the counter from 0 to 1,
        /// and the second raises it from 1 to 2. The third and later sets run
        /// LocationAlwaysCommand, unless skipLocationAlwaysTrigger is already true.
        /// </summary>
        public bool LocationAlwaysToggled
        {
            get => false;
            set
            {
                if (countTriggersAtInit >= 2)
                {
                    //need to use this variable because this set function seems to be triggered multiple times even when
                    // we already set the skipper to false at the end of the trigger task. Dont know why
                    if (!skipLocationAlwaysTrigger)
                    {
                        // Set before executing, so sets that arrive while the alert is pending are
                        // dropped; LocationAlwaysTapped clears the flag after the alert closes.
                        skipLocationAlwaysTrigger = true;
                        LocationAlwaysCommand.Execute(default);
                    }
                }

                //need to ignore that trigger when initializing. don't know why but it's triggered twice :S
                if (countTriggersAtInit < 2)
                    countTriggersAtInit++;
            }
        }

        public bool ShowArrows
        {
            get => _showArrows;
            set
            {
                SetPropertyValue(ref _showArrows, value);
                _settings.ShowArrows = value;
            }
        }

        public bool AutomaticPoiOpening
        {
            get => _automaticPoiOpening;
            set
            {
                SetPropertyValue(ref _automaticPoiOpening, value);
                _settings.AutomaticPoiOpening = value;
            }
        }

        /// <summary>
        /// Holds the display name looked up from the stored language code, not the code itself, and
        /// its setter does not write to settings.
        /// </summary>
        public string Language
        {
            get => _language;
            set => SetPropertyValue(ref _language, value);
        }

        public IAsyncDelegateCommand ChangeLanguageCommand { get; set; }
        public IAsyncDelegateCommand ChangePasswordCommand { get; set; }
        public Command LocationAlwaysCommand { get; set; }
        public Dictionary<DisplayMode, string> DisplayModes { get; set; }
        /// <summary>
        /// Builds a new list from DisplayModes on every read.
        /// </summary>
        public List<KeyValuePair<DisplayMode, string>> PickerItemList => DisplayModes.ToList();
        /// <summary>
        /// Writes the picked key to settings before updating the field; this is the same setting
        /// that DisplayMode writes, but the DisplayMode property itself is not updated here.
        /// </summary>
        public KeyValuePair<DisplayMode, string> SelectedItem
        {
            get => _selectedItem;
            set
            {
                _settings.DisplayMode = value.Key;
                SetPropertyValue(ref _selectedItem, value);
            }
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set => SetPropertyValue(ref _isLoggedIn, value);
        }

        public SettingsViewModel(IAppSettings settings, ITranslator translator)
        {
            _settings = settings;
            _translator = translator;
            InitProperties();
            InitCommand();
            // Android returns here, so ShowLocationAlwaysSwitch stays false and no handler is
            // attached to the location manager.
            if (Device.RuntimePlatform == Device.Android)
                return;
            ShowLocationAlwaysSwitch = SessionManager.LocationAlwaysAuthorized;
            DependencyService.Get<ILocationManager>().OnLocationAlwaysUpdated += (sender, eventArgs) =>
                ShowLocationAlwaysSwitch = SessionManager.LocationAlwaysAuthorized;
        }

        public override Task OnAppearing()
        {
            // Re-reads the stored language code on every appearance, so a code changed while this
            // page was hidden is shown; an unknown code leaves lang null and clears Language.
            Translation.LanguagesByLangCode.TryGetValue(_settings.Language, out var lang);
            Language = lang;
            return base.OnAppearing();
        }

        public override void OnDisappearing()
        {
            // All values are sent as strings; the location entry is always "False" because that
            // getter is fixed.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Leave SettingsPage", new Dictionary<string, string>
            {
                { "DisplayMode", SelectedItem.Value },
                { "DynamicMapColor", DynamicMapColor.ToString() },
                { "Screen always on", ScreenAlwaysOn.ToString() },
                { "Location always on", LocationAlwaysToggled.ToString() },
                { "Show Arrows", ShowArrows.ToString() },
                { "Automatically open pois", AutomaticPoiOpening.ToString() },
                { "Language", Language }
            });

            base.OnDisappearing();
        }

        /// <summary>
        /// Builds the picker labels from translations, then copies the stored values into the
        /// properties. Each setter writes its value back to _settings, and a missing
        /// AutomaticPoiOpening is stored as false before it is read.
        /// </summary>
        private void InitProperties()
        {
            DisplayModes = new Dictionary<DisplayMode, string>
            {
                {DisplayMode.Automatic, _translator.Get(nameof(AppTranslations.Automatic))},
                {DisplayMode.Light, _translator.Get(nameof(AppTranslations.LightMode))},
                {DisplayMode.Dark, _translator.Get(nameof(AppTranslations.DarkMode))},
                {DisplayMode.Satellite, _translator.Get(nameof(AppTranslations.Satellite))}
            };

            // If the stored mode has no entry, FirstOrDefault yields the default pair, and the
            // SelectedItem setter writes that pair's key to settings before DisplayMode is read
            // back just below.
            SelectedItem = DisplayModes.FirstOrDefault(c => c.Key == _settings.DisplayMode);

            DynamicMapColor = _settings.DynamicMapColor;
            DisplayMode = _settings.DisplayMode;
            ScreenAlwaysOn = _settings.ScreenAlwaysOn;
            ShowArrows = _settings.ShowArrows;
            ShowEducationLayers = _settings.ShowEducationLayers;
            if (!_settings.AutomaticPoiOpening.HasValue)
            {
	            _settings.AutomaticPoiOpening = false;
            }

            AutomaticPoiOpening = _settings.AutomaticPoiOpening.Value;
            Translation.LanguagesByLangCode.TryGetValue(_settings.Language, out var lang);
            Language = lang;
        }

        private void InitCommand()
        {
            ChangeLanguageCommand = new AsyncDelegateCommand(ChangeLanguage);
            ChangePasswordCommand = new AsyncDelegateCommand(ChangePassword);
            // LocationAlwaysTapped is started on a thread-pool thread through Task.Run and
            // switches to the main thread itself for the alert.
            LocationAlwaysCommand = new Command(async () => await Task.Run(LocationAlwaysTapped));
        }

        private async Task ChangeLanguage()
        {
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(typeof(LanguageSelectionViewModel)));
        }

        private async Task ChangePassword()
        {
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(typeof(ChangePasswordViewModel)));
        }

        /// <summary>
        /// Chooses between two alerts based on the current authorization. Accepting either one
        /// (disallow or allow) opens the platform settings, while "Maybe later" does nothing. The
        /// skip flag is cleared only after the alert closes, so the toggle stays blocked while the
        /// alert is shown.
        /// </summary>
        private async Task LocationAlwaysTapped()
        {
            //dirty
            skipLocationAlwaysTrigger = true;
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                bool result;
                if (SessionManager.LocationAlwaysAuthorized)
                     result = await Application.Current.MainPage.DisplayAlert(_translator.Get(nameof(AppTranslations.LocationAlertAllowedTitle)),
                        _translator.Get(nameof(AppTranslations.LocationAlertAllowedMessage)),
                        _translator.Get(nameof(AppTranslations.DisallowLocation)), _translator.Get(nameof(AppTranslations.MaybeLater)));
                else
                    //request to enable via settings:
                    result = await Application.Current.MainPage.DisplayAlert(_translator.Get(nameof(AppTranslations.LocationAlertNotAllowedTitle)),
                        _translator.Get(nameof(AppTranslations.LocationAlertNotAllowedMessage)), _translator.Get(nameof(AppTranslations.AllowLocation)),
                        _translator.Get(nameof(AppTranslations.MaybeLater)));

                if (result)
                    TryOpenSettings();

                //dirty, but else toggle stops working :S
                skipLocationAlwaysTrigger = false;
            });
        }

        /// <summary>
        /// Exceptions from the platform call are reported to App Center Crashes and swallowed, so
        /// the calling alert callback still reaches the line that resets the skip flag.
        /// </summary>
        private static void TryOpenSettings()
        {
	        try
	        {
                DependencyService.Get<IPlatformHelper>().OpenSettings();
            }
            catch (Exception ex)
	        {
                Crashes.TrackError(ex);
            }
        }
    }
}
