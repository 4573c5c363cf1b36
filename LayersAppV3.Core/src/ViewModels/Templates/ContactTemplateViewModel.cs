/*
 * Presents a point of interest's contact details, address, opening hours and image, reading each
 * from a template field that holds JSON and writing edits back as serialized JSON. Each read of
 * ContactInformation, Address or OpeningsHours parses the stored text again. A parse failure is
 * reported to App Center and yields null instead of throwing. The four commands run their handlers
 * through Task.Run and open the dialer, the browser, a mail client or a WhatsApp link with values
 * from ContactInformation. OnAppearing fills Image once: from a local file when the layer is
 * offline, and from the stored URL otherwise.
 */
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Models;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SelneNor.Core.Mvvm.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ContactTemplateViewModel : BaseTemplateViewModel
    {
        private readonly ITranslator _translator;
        private double _heightOfGrid = 350;

        public double HeightOfGrid
        {
            get => _heightOfGrid;
            set => SetPropertyValue(ref _heightOfGrid, value);
        }

        private string _image;

        /// <summary>
        /// The actual image to show. This might be the imagename if camera image is shown
        /// </summary>
        public string Image
        {
            get => _image;
            set => this.SetPropertyValue(ref _image, value);
        }

        /// <summary>
        /// Read through FormatHours, so empty days come back as the translated Closed text. Setting
        /// an object that was read here stores that text in the field in place of the empty values.
        /// </summary>
        public OpeningsHours OpeningsHours
        {
            get
            {
                try
                {
                    string openingsHoursTemplate = GetTemplateValue(TemplateField.OpeningsHours);
                    return FormatHours(openingsHoursTemplate);
                }
                catch (Exception ex)
                {
                    // Bad or missing JSON ends here, and so does JSON that parses to null and then
                    // fails in FormatHours; the view gets null.
                    Crashes.TrackError(ex);
                    return null;
                }
            }
            set => SetTemplateValue(JsonConvert.SerializeObject(value), TemplateField.OpeningsHours);
        }

        public ContactInformation ContactInformation
        {
            get
            {
                try
                {
                    var value = GetTemplateValue(TemplateField.ContactInformation);
                    return JsonConvert.DeserializeObject<ContactInformation>(value);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return null;
                }
            }
            set => SetTemplateValue(JsonConvert.SerializeObject(value), TemplateField.ContactInformation);
        }

        /// <summary>
        /// True when at least one of the four channels is non-empty. A null ContactInformation
        /// makes every check empty, so the result is false. Each ?. access runs the getter again
        /// and re-parses the JSON. Example: Email "" and PhoneNumber "0123" give true.
        /// </summary>
        public bool ContactInformationAvailable => !(string.IsNullOrEmpty(ContactInformation?.Email) && string.IsNullOrEmpty(ContactInformation?.Whatsapp) && string.IsNullOrEmpty(ContactInformation?.Website) && string.IsNullOrEmpty(ContactInformation?.PhoneNumber));

        public Address Address
        {
            get
            {
                try
                {
                    var value = GetTemplateValue(TemplateField.Address);
                    return JsonConvert.DeserializeObject<Address>(value);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return null;
                }
            }
            set => SetTemplateValue(JsonConvert.SerializeObject(value), TemplateField.Address);
        }

        /// <summary>
        /// True when any of street, zip code or residence is non-empty: the first part needs street
        /// or zip, the second needs residence alone. Example: with only Residence set, this is
        /// false || true = true.
        /// </summary>
        public bool AddressAvailable => !(string.IsNullOrEmpty(Address?.StreetName) && string.IsNullOrEmpty(Address?.ZipCode)) || !string.IsNullOrEmpty(Address?.Residence);
        public Command CallPhoneNumberCommand { get; set; }
        public Command OpenWebsiteCommand { get; set; }
        public Command MailCommand { get; set; }
        public Command WhatsappCommand { get; set; }

        public ContactTemplateViewModel(ITranslator translator)
        {
            _translator = translator;

            // Task.Run moves each handler off the calling thread. For OpenWebsite, Mail and
            // Whatsapp, which return tasks, Task.Run unwraps the inner task and the lambda awaits
            // it.
            CallPhoneNumberCommand = new Command(async () => await Task.Run(CallPhoneNumber));
            OpenWebsiteCommand = new Command(async () => await Task.Run(OpenWebsite));
            MailCommand = new Command(async () => await Task.Run(Mail));
            WhatsappCommand = new Command(async () => await Task.Run(Whatsapp));
        }

        public override async Task OnAppearing()
        {
            // Loads only while Image is still null, so the lookup runs on the first appearance and
            // later appearances keep the cached value.
            var img = Image ?? (Image = await GetImage());
        }

        private async Task<string> GetImage()
        {
            // Offline layers read the image from local storage: the stored URL is converted by
            // ConvertUrl and loaded for the layer id through the platform ISaveAndLoad service.
            // Online, the URL itself is returned.
            var isOffline = await Template.Layer.IsOffline();
            if (isOffline)
            {
                return DependencyService.Get<ISaveAndLoad>().LoadFile(GetTemplateValue(TemplateField.PoiImage).ConvertUrl(), Template?.Layer?.Id);
            }
            return GetTemplateValue(TemplateField.PoiImage);
        }

        private void CallPhoneNumber()
        {
            try
            {
                // Any exception from the dialer is reported to App Center and not rethrown.
                PhoneDialer.Open(ContactInformation?.PhoneNumber);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task OpenWebsite()
        {
            // Without contact information nothing happens; only a malformed or missing URL is
            // caught, other failures propagate.
            if (ContactInformation != null)
                try
                {
                    await Browser.OpenAsync(ContactInformation.Website, BrowserLaunchMode.SystemPreferred);
                }
                catch (Exception ex) when (ex is UriFormatException || ex is ArgumentNullException)
                {
                    var additionalData = new System.Collections.Generic.Dictionary<string, string>()
                    {
                        {"Url", ContactInformation?.Website}
                    };
                    Crashes.TrackError(ex, additionalData);
                }
        }

        private async Task Mail()
        {
            if (ContactInformation == null)
            {
                return;
            }

            {
                // A null or empty Email yields just "mailto:". Launcher failures are not caught
                // here and propagate out of the task.
                var url = $"mailto:{ContactInformation.Email}";
                await Launcher.OpenAsync(url);
            }
        }

        private async Task Whatsapp()
        {
            if (ContactInformation == null)
            {
                return;
            }

            {
                // WhatsApp expects the number without a leading plus, e.g. "+31612345678" becomes
                // "31612345678". Without a number the link carries none.
                var phone = ContactInformation?.Whatsapp?.Replace("+", "");
                var url = $"https://api.whatsapp.com/send?phone={phone}";
                await Launcher.OpenAsync(url);
            }
        }

        private OpeningsHours FormatHours(string templateValue)
        {
            // If the JSON parses to null, the first day check throws, and the OpeningsHours getter
            // reports it and returns null. Example: {"Monday":"9-17","Tuesday":""} returns Monday
            // as 9-17, with Tuesday and every missing day set to the translated Closed text.
            var hours = JsonConvert.DeserializeObject<OpeningsHours>(templateValue);
            if (string.IsNullOrEmpty(hours.Monday)) hours.Monday = _translator.Get("Closed");
            if (string.IsNullOrEmpty(hours.Tuesday)) hours.Tuesday = _translator.Get("Closed");
            if (string.IsNullOrEmpty(hours.Wednesday)) hours.Wednesday = _translator.Get("Closed");
            if (string.IsNullOrEmpty(hours.Thursday)) hours.Thursday = _translator.Get("Closed");
            if (string.IsNullOrEmpty(hours.Friday)) hours.Friday = _translator.Get("Closed");
            if (string.IsNullOrEmpty(hours.Saturday)) hours.Saturday = _translator.Get("Closed");
            if (string.IsNullOrEmpty(hours.Sunday)) hours.Sunday = _translator.Get("Closed");
            return hours;
        }
    }
}
