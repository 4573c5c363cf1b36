/*
 * Lets the user pick an app language and choose whether content is auto-translated, then writes
 * both to IAppSettings. The picker works with language display names, while the settings store a
 * language code. Translation.LanguagesByLangCode maps codes to names when loading, and
 * Translation.Languages maps names back to codes when saving. Settings are loaded in the
 * constructor and again each time the page appears, so unsaved changes are dropped when the user
 * returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Settings;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Language selection view model.
    /// </summary>
    public class LanguageSelectionViewModel : BaseViewModel
    {
        private IAppSettings _settings;

        private string selectedLanguage;
        private bool shouldTranslate = false;

        public string SelectedLanguage
        {
            get => selectedLanguage;
            set => SetPropertyValue(ref selectedLanguage, value);
        }

        public bool ShouldTranslate
        {
            get => shouldTranslate;
            set => SetPropertyValue(ref shouldTranslate, value);
        }

        /// <summary>
        /// A new command is created on every read of this property.
        /// </summary>
        public IAsyncDelegateCommand SaveCommand
        => new AsyncDelegateCommand(SetLanguage);

        public List<string> Languages
        {
            get => Translation.LanguageNames;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageSelectionViewModel"/> class.
        /// </summary>
        public LanguageSelectionViewModel(IAppSettings settings)
        {
            _settings = settings;
            InitProperties();
            InitCommand();
            SetDefaultLanguage();
            ShouldTranslate = settings.AutoTranslate;
           
        }

        public override Task OnAppearing()
        {
            SetDefaultLanguage();
            ShouldTranslate = _settings.AutoTranslate;
            return base.OnAppearing();
        }

        void InitProperties()
        {

        }

        void InitCommand()
        {
        }

        void SetDefaultLanguage()
        {
            if (!string.IsNullOrEmpty(_settings.Language))
            {
                // If the stored code has no entry, TryGetValue leaves name null and no language is
                // shown as selected.
                Translation.LanguagesByLangCode.TryGetValue(_settings.Language, out string name);
                SelectedLanguage = name;
            }
            else
            {
                SelectedLanguage = Translation.GetDefaultLanguage();
            }
        }

        public async Task SetLanguage()
        {
            // The selected display name is turned back into its language code before it is stored.
            _settings.Language = Translation.Languages[SelectedLanguage];
            _settings.AutoTranslate = ShouldTranslate;

            // The event is logged after the settings are written, so it records the saved values
            // together with the install id.
            Analytics.TrackEvent("Set Language", new Dictionary<string, string> {
                {"Language", _settings.Language},
                {"AutoTranslate", _settings.AutoTranslate.ToString()},
                {"DeviceId", CoreInit.InstallId}
            });
            await Navigation.PopModalAsync();
        }
    }
}
