/*
 * Builds a report from the bound fields and sends it when SendCommand runs. SendReport fills the
 * shared ReportDto, adds the user's email when needed, sends it and closes the modal. A
 * LogicException shows its own title and message. Any other exception is tracked and a generic
 * translated dialog is shown.
 */
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using SelneNor.Core.Auth;
using System;
using System.Threading.Tasks;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Sends a report with the user's message. The email is attached unless Anonymous is set.
    /// </summary>
    public class ReportViewModel : BaseViewModel
    {
        private readonly IReportLogic _reportLogic;
        private readonly IDialogs _dialogs;
        private readonly ITranslator _translator;
        private readonly IAuthManager _authManager;
        private string _message;
        private bool _anonymous;
        /// <summary>
        /// Callers may set or replace this before sending. Each send overwrites its Message and
        /// Email, and its other fields are sent as they are.
        /// </summary>
        public ReportDto ReportDto { get; set; } = new ReportDto();

        public string Message
        {
            get => _message;
            set => SetPropertyValue(ref _message, value);
        }

        public bool Anonymous
        {
            get => _anonymous;
            set => SetPropertyValue(ref _anonymous, value);
        }
        public string ReportType { get; set; }

        public IAsyncDelegateCommand SendCommand { get; set; }

        public ReportViewModel(IReportLogic reportLogic, IDialogs dialogs, ITranslator translator, IAuthManager authManager)
        {
            _reportLogic = reportLogic;
            _dialogs = dialogs;
            _translator = translator;
            _authManager = authManager;
            InitProperties();
            InitCommand();
        }

        private void InitProperties()
        {
        }

        private void InitCommand()
        {
            SendCommand = new AsyncDelegateCommand(SendReport);
        }

        private async Task SendReport()
        {
            IsBusy = true;
            // This runs before the try, so a null or empty Message is sent unchanged.
            ReportDto.Message = Message;
            try
            {
                // The backing field is read, which matches the bound Anonymous property.
                ReportDto.Email = null;
                if (!_anonymous)
                    ReportDto.Email = await _authManager.GetEmailAsync();
                await _reportLogic.SendReport(ReportDto);
                // The modal closes only after a successful send. On any failure it stays open with
                // the text kept, so the user can try again.
                await Navigation.PopModalAsync();
            }
            catch (LogicException exception)
            {
                // The exception's own Title and Message go straight to the user. This kind is not
                // sent to Crashes, unlike the generic branch below.
                await _dialogs.ShowDialog(exception.Title, exception.Message, null, "OK");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"), null, "OK");
            }
            // This also runs after either catch, so the screen is re-enabled when sending fails.
            // An exception thrown by a dialog would skip it.
            IsBusy = false;
        }
    }
}
