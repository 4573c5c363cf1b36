/*
 * Base for template view models. It holds the BaseTemplate being shown and offers typed read and
 * write helpers over its list of field records, which derived classes use to back their
 * properties. It also wires shared commands that post MessagingCenter messages for back, report
 * and image viewing, and when it disappears it re-runs the layers view model's OnAppearing.
 * Template must be assigned before any template-backed property, Id, Index or TotalPages is used.
 */
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class BaseTemplateViewModel : BaseViewModel
    {
        public ICommand OnBack { get; set; }
        public Command<Image> ViewImageTemplateCommand { get; set; }
        public ICommand ReportCommand { get; set; }

        private int index;
        private int totalPages;

        public BaseTemplateViewModel()
        {
            OnBack = new Command(OnBackTapped);

            ReportCommand = new Command(NavigateToReport);

            // The command parameter is the tapped Image, whose Source is reduced to a file path or
            // URI string.
            ViewImageTemplateCommand = new Command<Image>((image) => ShowImageFromTemplate(image.Source));
        }
        private void ShowImageFromTemplate(ImageSource source)
        {
            // The file path is tried first and the URI second, so when neither is set the message
            // carries null.
            var urlOrFile = source.GetValue(FileImageSource.FileProperty) ?? source.GetValue(UriImageSource.UriProperty);
            MessagingCenter.Send<BaseTemplateViewModel, string>(this, "ViewImage", urlOrFile?.ToString());
        }
        /// <summary>
        /// Subscribers receive the template's Id as the payload.
        /// </summary>
        private void NavigateToReport() => MessagingCenter.Send<BaseTemplateViewModel, string>(this, "ReportModal", Template.Id);

        private void OnBackTapped() => MessagingCenter.Send<BaseTemplateViewModel>(this, "CloseCarousel");

        public override async void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseTemplateViewModel>(this, "ViewImage");
            // The flag is false only while this OnAppearing call runs and is set back to true
            // afterwards. base.OnDisappearing runs only after the awaited call finishes.
            CoreInit.LayersViewModelInstance.OnAppearingCalledFromCode = false;
            await CoreInit.LayersViewModelInstance.OnAppearing();
            CoreInit.LayersViewModelInstance.OnAppearingCalledFromCode = true;
            base.OnDisappearing();

        }


        public IAsyncDelegateCommand CloseScreen { get; set; }
        public BaseTemplate Template { get; set; }
        /// <summary>
        /// Id, Index and TotalPages are stored on Template, not on this object.
        /// </summary>
        public string Id { get => Template.Id; set => Template.Id = value; }

        public string Title
        {
            get => GetTemplateValue(TemplateField.Title);
            set => SetTemplateValue(value, TemplateField.Title);
        }

        public int Index
        {
            get => Template.Index;
            set => Template.Index = value;
        }

        public int TotalPages
        {
            get => Template.TotalPages;
            set => Template.TotalPages = value;
        }


        protected string GetTemplateValue(TemplateField field)
        {
            // Reads the first record for the field and ignores any later duplicates. A null
            // Records list, a missing record or blank content all give "", never null.
            var content = Template.Records?.FirstOrDefault(n => n.Field == field)?.Content;
            return string.IsNullOrWhiteSpace(content) ? "" : content;
        }

        protected bool GetTemplateValueBool(TemplateField field)
        {
            try
            {
                var content = Template.Records?.FirstOrDefault(n => n.Field == field)?.Content;
                // A missing record or text that bool.Parse rejects gives false. Example: "True" or
                // "true" gives true, while "yes" throws inside and gives false.
                return content != null && bool.Parse(content);
            }
            catch
            {
                return false;
            }
        }

        protected int GetTemplateValueInt(TemplateField field)
        {
            var content = Template.Records?.FirstOrDefault(n => n.Field == field)?.Content;
            // Only a missing record gives 0. Empty or non-numeric content makes Int32.Parse throw,
            // and that exception is not caught here.
            return content == null ? 0 : Int32.Parse(content);
        }

        protected void SetTemplateValue(string value, TemplateField field)
        {
            // Updates the first matching record in place, or else appends a new one, creating the
            // list when Records is null. This method never adds a second record for a field.
            if (Template.Records != null && Template.Records.Any(n => n.Field == field))
                Template.Records.FirstOrDefault(n => n.Field == field).Content = value;
            else
            {
                if (Template.Records == null)
                {
                    Template.Records = new List<TemplateRecord>();
                }

                Template.Records.Add(new TemplateRecord { Field = field, Content = value });
            }
        }

        protected void SetTemplateValueBool(bool value, TemplateField field)
        {
            // This behaves the same as SetTemplateValue but stores "True" or "False", which
            // GetTemplateValueBool parses back.
            if (Template.Records != null && Template.Records.Any(n => n.Field == field))
                Template.Records.FirstOrDefault(n => n.Field == field).Content = value.ToString();
            else
            {
                if (Template.Records == null)
                {
                    Template.Records = new List<TemplateRecord>();
                }

                Template.Records.Add(new TemplateRecord { Field = field, Content = value.ToString() });
            }
        }

        /// <summary>
        /// Returns the held instance itself, so it already carries every change made through the
        /// setters.
        /// </summary>
        public BaseTemplate ToTemplate()
        {
            return Template;
        }
    }
}
