/*
 * Picks the page template for each carousel item by its TemplateId and also flags whether that
 * item should show a swipe hint. One DataTemplate per content type is built in the constructor,
 * and the same instances are handed back for every matching item. OnSelectTemplate writes
 * ShowSwipeInstruction onto the item before it chooses, so the flag is refreshed each time the
 * carousel asks for a template.
 */
using System;
using LayersAppV3.Core.ViewModels.Templates;
using LayersAppV3.Pages.CustomTemplates;
using LayersAppV3.Pages.Templates;
using LayersDTO.Templating;

using Xamarin.Forms;

namespace LayersAppV3.TemplateSelectors
{
    public class CarouselContentTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate _textTemplate;
        readonly DataTemplate _imageTemplate;
        readonly DataTemplate _audioTemplate;
        readonly DataTemplate _videoTemplate;
        readonly DataTemplate _mediaTemplate;
        readonly DataTemplate _multipleChoiceTemplate;
        readonly DataTemplate _openQuestionTemplate;
        readonly DataTemplate _imageAssignmentTemplate;
        readonly DataTemplate _webViewTemplate;
        readonly DataTemplate _contactTemplate;

        /// <summary>
        /// All templates are created once here, so selection only returns existing instances.
        /// </summary>
        public CarouselContentTemplateSelector()
        {
            _textTemplate = new DataTemplate(typeof(Pages.Templates.TextTemplate));
            _imageTemplate = new DataTemplate(typeof(Pages.Templates.ImageTemplate)); ;
            _audioTemplate = new DataTemplate(typeof(Pages.Templates.AudioTemplate)); ;
            _videoTemplate = new DataTemplate(typeof(Pages.Templates.VideoTemplate)); ;
            _mediaTemplate = new DataTemplate(typeof(Pages.Templates.MediaTemplate)); ;
            _multipleChoiceTemplate = new DataTemplate(typeof(MutipleChoiceTemplate));
            _openQuestionTemplate = new DataTemplate(typeof(Pages.Templates.OpenQuestionTemplate));
            _imageAssignmentTemplate = new DataTemplate(typeof(Pages.Templates.ImageAssignmentTemplate));
            _webViewTemplate = new DataTemplate(typeof(Pages.Templates.WebViewTemplate));
            _contactTemplate = new DataTemplate(typeof(Pages.Templates.ContactTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // This is a direct cast, so an item that is not a BaseTemplate throws
            // InvalidCastException.
            var baseTemplate = (BaseTemplate)item;
            baseTemplate.ShowSwipeInstruction = ShouldShowSwipeInstruction(baseTemplate, container);

            // Any TemplateId not listed falls back to the text template.
            return baseTemplate.TemplateId switch
            {
                TemplateId.Text => _textTemplate,
                TemplateId.Image => _imageTemplate,
                TemplateId.Audio => _audioTemplate,
                TemplateId.Video => _videoTemplate,
                TemplateId.Media => _mediaTemplate,
                TemplateId.MultipleChoice => _multipleChoiceTemplate,
                TemplateId.OpenQuestion => _openQuestionTemplate,
                TemplateId.ImageAssignment => _imageAssignmentTemplate,
                TemplateId.WebView => _webViewTemplate,
                TemplateId.Contact => _contactTemplate,
                _ => _textTemplate
            };
        }

        /// <summary>
        /// Returns true only for the item with Index 1, shown in a PoiCarouselPage whose
        /// BindingContext is a PoiCarouselViewModel holding more than one template. For example,
        /// Index 1 with three templates gives true, and Index 2 gives false.
        /// </summary>
        private static bool ShouldShowSwipeInstruction(BaseTemplate baseTemplate, BindableObject container)
        {
            if (baseTemplate.Index != 1) return false;
            
            var poiCarouselPage = container as PoiCarouselPage;
            var viewModel = poiCarouselPage?.BindingContext as PoiCarouselViewModel;
            // If the container or its context is another type, viewModel is null, the lifted
            // comparison null > 1 is false, and no hint is shown.
            return viewModel?.Templates.Count > 1;
        }
    }
}
