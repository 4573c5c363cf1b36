/*
 * Collects a name and description for a Route prepared elsewhere and saves it through
 * IPersonalRouteLogic. The Name and Description setters write straight into Route, so Route must
 * be assigned before the user types. Save requires a non-empty name, records an analytics event,
 * saves, and then closes the modal page. When the logic layer raises an error, it is shown in a
 * dialog and the page stays open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO.PersonalRoute;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.PersonalRoutes
{
    public class SavePersonalRouteViewModel : BaseViewModel
    {
        private readonly IDialogs _dialogs;
        private readonly IPersonalRouteLogic _personalRouteLogic;
        private readonly ITranslator _translator;

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                // Writes through to Route right away, so Save sends exactly what was typed; if
                // Route is still null, the value stays only in this view model and is not copied
                // when Route is assigned later.
                if (Route != null)
                    Route.Name = value;
                SetPropertyValue(ref _name, value);
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (Route != null)
                    Route.Description = value;
                SetPropertyValue(ref _description, value);
            }
        }

        public IAsyncDelegateCommand SaveCommand { get; set; }

        public Route Route { get; set; }

        public SavePersonalRouteViewModel(IDialogs dialogs, IPersonalRouteLogic personalRouteLogic, ITranslator translator)
        {
            _dialogs = dialogs;
            _personalRouteLogic = personalRouteLogic;
            _translator = translator;
            InitProperties();
            InitCommand();
        }

        #region Private

        private void InitProperties()
        {
            
        }
        
        private void InitCommand()
        {
            SaveCommand = new AsyncDelegateCommand(Save);
        }

        private async Task Save()
        {
            // A second tap while a save is in progress is ignored.
            if(IsBusy) return;

            IsBusy = true;

            try
            {
                // A null or empty name shows a translated dialog and returns without saving;
                // IsBusy is also cleared by the finally block.
                if (string.IsNullOrEmpty(Name))
                {
                    await _dialogs.ShowDialog(_translator.Get("FieldsRequired"), _translator.Get("TitleFieldRequired"));
                    IsBusy = false;
                    return;
                }

                Analytics.TrackEvent("Save Personal route", new Dictionary<string, string>
                {
                    {"RouteType", Route.RouteType.ToString()},
                    {"AmountOfWaypoints", Route.CountRouteNodes.ToString()},
                    {"DistanceMeters", Route.RouteLengthMeters.ToString()},
                    {"DeviceId", CoreInit.InstallId}
                });

                // The modal page is closed only after the save returns, so a LogicException leaves
                // the page open for another try.
                await _personalRouteLogic.Save(Route);

                await Navigation.PopModalAsync();
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(e.Title, e.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
