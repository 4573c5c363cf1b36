/*
 * Backs a modal carousel of templates and reacts to MessagingCenter messages sent by template view
 * models. The constructor subscribes to ViewImage and switches the screen to full sensor
 * orientation. OnAppearing and OnDisappearing add and remove the close and report subscriptions. A
 * report request picks a category from an action sheet, fills a ReportViewModel, then pushes its
 * page modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneNor.Core.Mvvm;
using Xamarin.Forms;
using LayersAppV3.Core.Init;
using LayersDTO.Templating;
using LayersAppV3.Core.Logic.Interfaces;
using LayersDTO;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Localization;
using Microsoft.AppCenter.Analytics;
using Unity;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class PoiCarouselViewModel : BaseViewModel, IEventInterface
    {
        private List<BaseTemplate> templates;
        public List<BaseTemplate> Templates { get => templates; set => SetPropertyValue(ref templates, value); }

        IDialogs _dialogs;
        ITranslator _translator;

        public PoiCarouselViewModel() : base()
         {
            // Subscribed in the constructor, not in OnAppearing, so OnDisappearing leaves this
            // subscription in place.
            MessagingCenter.Subscribe<BaseTemplateViewModel, string>(this, "ViewImage", async (model, imageSource) => await ViewImage(imageSource));
            
            DependencyService.Get<IScreenManager>().ToSensorOrientation(AppScreenOrientation.FullSensor);

            _dialogs = CoreInit.Container.Resolve<IDialogs>();
            _translator  = CoreInit.Container.Resolve<ITranslator>();
         }

        public override Task OnAppearing()
        {
            MessagingCenter.Subscribe<BaseTemplateViewModel>(this, "CloseCarousel", async (obj) => await OnBackTapped());
            MessagingCenter.Subscribe<BaseTemplateViewModel, string>(this, "ReportModal", async (obj, tempId) => await OnReportTapped(tempId));
            return base.OnAppearing();
        }

        private async Task OnReportTapped(string templateId)
        {
            // Blocks a second report sheet while one is being handled; both normal return paths
            // below clear it again.
            if (IsBusy)
                return;
            IsBusy = true;

            var action = await _dialogs.ShowActionSheet(_translator.Get("ReportPage"), _translator.Get("Cancel"), null, 
                        _translator.Get("Spam"), _translator.Get("Inappropiate"), _translator.Get("Incorrect"));
            // The chosen label is mapped back to a category by comparing it with the same
            // translated strings; Cancel or dismissal leaves none.
            TypeOfReport reportType = TypeOfReport.none;
            if(action == _translator.Get("Spam"))
                reportType = TypeOfReport.spam;
            else if (action == _translator.Get("Inappropiate"))
                reportType = TypeOfReport.innaproprate;
            else if (action == _translator.Get("Incorrect"))
                reportType = TypeOfReport.incorrect;

            if (reportType == TypeOfReport.none)
            {
                IsBusy = false;
                return;
            }

            var vm = CoreInit.Container.Resolve<ReportViewModel>();

            vm.ReportDto.TypeOfReport = reportType;
            // Layer id and name come from the first template, not the reported one; an empty list
            // leaves both null.
            vm.ReportDto.LayerId = Templates.FirstOrDefault()?.Layer?.Id;
            vm.ReportDto.LayerName = Templates.FirstOrDefault()?.Layer?.Name;
            vm.ReportDto.TemplateId = templateId;
            vm.ReportType = action;

            // Resolved only to read the Title of the template with the matching id; if no id
            // matches, Template is null.
            var txtVM = CoreInit.Container.Resolve<TextTemplateViewModel>();
            txtVM.Template = Templates.FirstOrDefault(c => c.Id == templateId);

            vm.ReportDto.TemplateTitle = txtVM.Title;

            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(vm));
            IsBusy = false;
        }

        public override void OnDisappearing()
        {
            // Removes only the two OnAppearing subscriptions, so appearing again does not register
            // their handlers twice.
            MessagingCenter.Unsubscribe<BaseTemplateViewModel>(this, "CloseCarousel");
            MessagingCenter.Unsubscribe<BaseTemplateViewModel, string>(this, "ReportModal");
            base.OnDisappearing();
        }

        private async Task OnBackTapped()
        {
            await Navigation.PopModalAsync();
        }

    }
}
