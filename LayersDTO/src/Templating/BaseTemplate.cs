using Cyritra.Translate.Attributes;

using System;
using System.Collections.Generic;

namespace LayersDTO.Templating
{

    /// <summary>
    /// Base Template is the base class for other templates. They do contain
    /// a lot of fields.
    /// </summary>
    public class BaseTemplate
    {
        /// <summary>
        /// Unique template ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Enum tpe of template.
        /// </summary>
        public virtual TemplateId TemplateId { get; set; }

        /// <summary>
        /// Template Records storage. They can contain multiple records, 
        /// depends on the template.
        /// </summary>
        public List<TemplateRecord> Records { get; set; }

        /// <summary>
        /// Parent POI id.
        /// </summary>
        public string PoiId { get; set; }

        /// <summary>
        /// if there was a reference, this points to that
        /// </summary>
        /// <value>
        /// The personal poi identifier.
        /// </value>
        public Guid? PersonalPoiId { get; set; }

        /// <summary>
        /// Sort order.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// Bytes of lenth.
        /// </summary>
        public int Bytes { get; set; }

        /// <summary>
        /// Index of the poi.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// indicateor wether the swipe instruction was shown to user.
        /// </summary>
        public bool ShowSwipeInstruction { get; set; }

        /// <summary>
        /// Total of pages. This was used to show the user whether or not it is showing
        /// like 0 of 10 templates.. 10 would be the total template count.
        /// </summary>
        public int TotalPages { get; set; }

        /// <summary>
        /// Indicator of wether or not this is used in the POI game.
        /// </summary>
        public bool InProgress { get; set; }

        /// <summary>
        /// Indicator whether this is a Quiz item for the POI game.
        /// </summary>
        public bool Quiz { get; set; }

        /// <summary>
        /// Sync language translations of the given page.
        /// </summary>
        public IEnumerable<TemplateTranslate> TemplateTranslates { get; set; }

        /// <summary>
        /// Indicator if translated
        /// </summary>
        public bool IsTranslated { get; set; }

        /// <summary>
        /// Link the the parent POI to allow for smoother use in the apps
        /// </summary>
        public Layer Layer { get; set; }

        /// <summary>
        /// user profile url
        /// </summary>
        public string ProfileUrl { get; set; }

        // Holds the owner sendername when in lend model
        /// <summary>
        /// actual user email of the sender.
        /// </summary>
        public string SenderName { get; set; }

        /// <summary>
        /// Gets or sets the language tags.
        /// </summary>
        public IEnumerable<LangCode> LangCodes { get; set; }

        /// <summary>
        /// Weburl to embed into hte preview.
        /// </summary>
        public string WebUrl { get; set; }

        /// <summary>
        /// Used in Horeca 
        /// </summary>
        public string OpeningHours { get; set; }

        /// <summary>
        /// Used in Horeca 
        /// </summary>
        public string ContactInfo { get; set; }

        /// <summary>
        /// Used in Horeca 
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// If a copy was made and this is the identifier, this will replace the matching attribute in the copied item
        /// The scene unique identifier where this is located.
        /// </summary>
        public Guid? SceneId { get; set; }

        /// <summary>
        /// refers to transition type
        /// </summary>
        public virtual TransitionType TransitionType { get; set; }

        /// <summary>
        /// Refers to the scene node id ( client side node ) 
        /// The scene unique identifier of an actionreference.
        /// </summary>
        public Guid? ObjectId { get; set; }

        /// <summary>
        /// if a copy was made over time this is used in the client to keep them up to date.
        /// </summary>
        public List<TemplateCopy> TemplateCopyIdsWithSceneTo { get; set; }

        // actionRefernece links to the template id!

        /// <summary>
        /// action referance sceneid
        /// </summary>
        public string TemplateReferenceId { get; set; }

        /// <summary>
        /// action reference targetid
        /// </summary>
        public Guid? SceneTo { get; set; }

        /// <summary>
        /// The offline ar urls.
        /// </summary>
        public ArObjectUrl OfflineArUrls { get; set; }
    }

    /// <summary>
    /// this is used for replacment of the sceneId when a copy is made
    /// </summary>
    public class TemplateCopy
    {
        /// <summary>
        /// This is the field in a multidirect in which the scene is located.
        /// </summary>
        public string ElementId { get; set; }

        /// <summary>
        /// This is the replacement sceneid.
        /// </summary>
        public Guid? SceneId { get; set; }
    }
}
