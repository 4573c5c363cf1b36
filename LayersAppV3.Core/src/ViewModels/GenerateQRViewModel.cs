/*
 * Starts an availability session for the point of interest in PoiId and shows the session's QR
 * code URL and expiry time. The caller sets PoiId before GenerateQRCodeCommand runs. On success,
 * Started becomes true and QRCode and ExpireTime are filled in. A null session leaves every
 * property as it was, and a LogicException is tracked and shown with its title only.
 */
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO;
using Microsoft.AppCenter.Crashes;

namespace LayersAppV3.Core.ViewModels
{
    public class GenerateQRViewModel : BaseViewModel
    {
        private readonly IPoiAvailabilityLogic _poiAvailabilityLogic;
        private readonly IDialogs _dialogs;
        private readonly ITranslator _translator;
        private string _QRCode;
        private bool _started;
        private string _expireTime;


        public string QRCode
        {
            get => _QRCode;
            set => SetPropertyValue(ref _QRCode, value);
        }

        public bool Started
        {
            get => _started;
            set => SetPropertyValue(ref _started, value);
        }

        public string ExpireTime
        {
            get => _expireTime;
            set => SetPropertyValue(ref _expireTime, value);
        }

        /// <summary>
        /// Gets or sets the poi id
        /// </summary>
        public string PoiId { get; set; }

        public IAsyncDelegateCommand GenerateQRCodeCommand { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateQRViewModel"/> class.
        /// </summary>
        public GenerateQRViewModel(IPoiAvailabilityLogic poiAvailabilityLogic, IDialogs dialogs, ITranslator translator)
        {
            _poiAvailabilityLogic = poiAvailabilityLogic;
            _dialogs = dialogs;
            _translator = translator;


            InitProperties();
            InitCommand();
        }

        void InitProperties()
        {
        }
        /// <summary>
        /// Inits the commands.
        /// </summary>
        void InitCommand()
        {
            GenerateQRCodeCommand = new AsyncDelegateCommand(GenerateQrCode);
        }

        async Task GenerateQrCode()
        {
            IsBusy = true;
            try
            {
                var session = await _poiAvailabilityLogic.StartSession(PoiId);

                if (session != null)
                {
                    QRCode = session.QRCodeUrl;
                    // The translated prefix is joined to the date with no separator added. For
                    // example, an expiry of 5 March at 14:30 formats as "05 March, 14:30", with
                    // the month name taken from the current culture.
                    ExpireTime =  _translator.Get("ExpiresOn") +  session.ExpireTime.ToString("dd MMMM, HH:mm");
                    Started = true;
                }
            }
            catch (LogicException e)
            {
                Crashes.TrackError(e);
                // Only the exception title is shown; the message text is passed as null.
                await _dialogs.ShowDialog(e.Title, null, null, "OK");
            }

            // Reached after both success and a LogicException, so IsBusy is cleared either way.
            IsBusy = false;
        }
    }
}
