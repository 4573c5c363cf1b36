/*
 * Describes an AR trigger: its transition type, the scenes it goes from and to, an end flag, and
 * the pickup item and quantity it requires. Every one of these is read from and written to the
 * template's records. Constructing it stamps the given template with the AR object trigger id.
 */
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;

namespace LayersAppV3.Core.ViewModels.Templates
{
    public class ArTriggerViewModel : BaseTemplateViewModel
    {
        /// <summary>
        /// The enum is stored as its integer in text. A missing record reads as 0, and non-numeric
        /// text throws.
        /// </summary>
        public TransitionType TransitionType { get => (TransitionType)GetTemplateValueInt(TemplateField.TriggerTransitionType); set => SetTemplateValue(((int)value).ToString(), TemplateField.TriggerTransitionType); }
        public bool GoToEndAr { get => GetTemplateValueBool(TemplateField.GoToEndAr); set => SetTemplateValueBool(value, TemplateField.GoToEndAr); }
        /// <summary>
        /// Setting null stores "" through Nullable.ToString, which the getter turns back into null.
        /// A non-GUID value throws FormatException when read; the same rules hold for SceneFrom and
        /// TemplateRefId.
        /// </summary>
        public Guid? SceneTo { get => GetTemplateValue(TemplateField.TriggerSceneTo) is string sceneto && !string.IsNullOrEmpty(sceneto) ? new Guid(sceneto) : (Guid?)null; set => SetTemplateValue(value.ToString(), TemplateField.TriggerSceneTo); }
        public Guid? SceneFrom { get => GetTemplateValue(TemplateField.TriggerSceneFrom) is string sceneto && !string.IsNullOrEmpty(sceneto) ? new Guid(sceneto) : (Guid?)null; set => SetTemplateValue(value.ToString(), TemplateField.TriggerSceneFrom); }
        public Guid? TemplateRefId { get => GetTemplateValue(TemplateField.TemplateObjectId) is string sceneto && !string.IsNullOrEmpty(sceneto) ? new Guid(sceneto) : (Guid?)null; set => SetTemplateValue(value.ToString(), TemplateField.TemplateObjectId); }
        public Guid? RequiredPickupItem
        {
            get
            {
                var value = GetTemplateValue(TemplateField.RequiredPickupItem);

                try
                {
                    return !string.IsNullOrEmpty(value) ? new Guid(value) : (Guid?)null;
                }
                catch (Exception ex)
                {
                    // Unlike the other Guid properties, a malformed value is logged to App Center
                    // Crashes and read as Guid.Empty instead of throwing, while empty text reads
                    // as null.
                    Crashes.TrackError(ex);
                }

                return Guid.Empty;
            }

            set => SetTemplateValue(value.ToString(), TemplateField.RequiredPickupItem);
        }


        /// <summary>
        /// A missing record gives 0.
        /// </summary>
        public int QuanityRequiredPickupItem { get => GetTemplateValueInt(TemplateField.RequiredPickupItemQuantity); set => SetTemplateValue(value.ToString(), TemplateField.RequiredPickupItemQuantity); }

        public List<string> TemplateCopyIds { get; set; }

        public ArTriggerViewModel(BaseTemplate template)
        {
            Template = template;
            // This overwrites TemplateId on the passed-in template itself, so the caller's object
            // changes too.
            Template.TemplateId = TemplateId.ArObjectTriggerId;
        }

        private void InitProperties()
        {
        }
        private void InitCommand()
        {

        }
    }
}
