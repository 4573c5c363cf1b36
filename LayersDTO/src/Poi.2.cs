using LayersDTO.Templating;
using Cyritra.Translate.Attributes;
using System;
using System.Collections.Generic;

namespace LayersDTO
{
    /// <summary>
    /// Part of a layer ( 1 location with pictures, title and description )
    /// </summary>
    public class Poi
    {
        /// <summary>
        /// ID ( sync )
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// UserManager ID
        /// </summary>
        public string CalsaliaId { get; set; }
        /// <summary>
        /// Title
        /// </summary>
        [Translate]
        public string Title { get; set; }
        /// <summary>
        /// Name is obsolete,, Use <see cref="Title"/> in stead
        /// </summary>
        [Translate]
        public string Name { get; set; }
        /// <summary>
        /// Description of the <see cref="Poi"/>
        /// </summary>
        [Translate]
        public string Description { get; set; }
        /// <summary>
        /// Position they <see cref="Poi"/> is shown at in Longitude and Latitude
        /// </summary>
        public Position Position { get; set; }
        /// <summary>
        /// If the Poi has a radius visual on the items
        /// </summary>
        public bool HasRadius { get; set; }
        /// <summary>
        /// Obsolete
        /// </summary>
        public int Radius { get; set; }
        /// <summary>
        /// Determains if the <see cref="Poi"/> is visally "published" on a Layer to the users
        /// </summary>
        public bool Published { get; set; }
        /// <summary>
        /// The parent Layer Id, if the Layer is not downloaded the app will not show this <see cref="Poi"/>
        /// </summary>
        public string LayerId { get; set; }
        /// <summary>
        /// Obsolete, use <see cref="LayerPoiImageUrl"/> for this instead
        /// </summary>
        public virtual string LayerImageUrl { get; set; }
        /// <summary>
        /// The Url where the <see cref="Poi"/> Image is located
        /// </summary>
        public virtual string LayerPoiImageUrl { get; set; }

        /// <summary>
        /// The Url where the <see cref="Poi"/> Selected Image is located, otherwise <see cref="LayerPoiImageUrl"/> is used
        /// </summary>
        public virtual string LayerPoiSelectedImageUrl { get; set; }

        /// <summary>
        /// Obsolete
        /// </summary>
        public int SortOrder { get; set; }
        /// <summary>
        /// Obsolete
        /// </summary>
        public bool QuestionAnswered { get; set; }
        /// <summary>
        /// Indicates if the GPS has vibrated when the user was near the <see cref="Poi"/>
        /// </summary>
        public bool HasVibrated { get; set; }
        /// <summary>
        /// Translations of the <see cref="Poi"/>, this syncs with the Api.
        /// </summary>
        public List<PoiTranslate> PoiTranslates { get; set; }
        /// <summary>
        /// Translations of the <see cref="Poi"/>, this is a queryable for EF.
        /// </summary>
        public IEnumerable<PoiTranslate> PoiTranslatesQueryable { get; set; }
        /// <summary>
        /// Indicator wether the browser language tag is also in <see cref="PoiTranslates"/>
        /// </summary>
        public bool IsTranslated { get; set; }
        /// <summary>
        /// <see cref="PoiAndLayerCategory"/> this <see cref="Poi"/> should be part of
        /// </summary>
        public PoiAndLayerCategory PoiCategory { get; set; }
        /// <summary>
        /// This is currently not used in the app, please refer to <see cref="TemplateId"/> deprecated
        /// </summary>
        public PoiType Type { get; set; }
        /// <summary>
        /// No shown code relates StartDate to EndDate. A null EndDate has no bound here.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// The amount of <see cref="Templates"/> in the <see cref="Poi"/> ( Not based on schema version )
        /// </summary>
        public int TemplateCount { get; set; }
        /// <summary>
        /// List of <see cref="BaseTemplate"/> models in this <see cref="Poi"/>, in the api the templates are added after they have been received from the widget
        /// </summary>
        public IEnumerable<BaseTemplate> Templates { get; set; }
        /// <summary>
        /// Availability of the spot, this is synced with the api.
        /// </summary>
        public PoiAvailability PoiAvailability { get; set; }
        /// <summary>
        ///  The parent Layer PurchasedLayerId
        /// </summary>
        public Guid ExternalUserId { get; set; }
        /// <summary>
        /// Language tags of the templates within this <see cref="Poi"/>.
        /// </summary>
        public IEnumerable<LangCode> LangCodes { get; set; }
        /// <summary>
        /// The olymps <see cref="Scene"/> identifier this attribute is replaced when a scene is cloned
        /// </summary>
        public Guid? StartingSceneId { get; set; }
    }

    /// <summary>
    /// Seat data for a point. AvailableSeats and Capacity are plain ints with no range check here.
    /// </summary>
    public class PoiAvailability
    {
        public Guid Id { get; set; }

        public string PoiId { get; set; }

        public int AvailableSeats { get; set; }

        public int Capacity { get; set; }

        public TrafficStatus Traffic { get; set; }
    }

    /// <summary>
    /// One translated title and description per language tag for the point named by PoiId.
    /// </summary>
    public class PoiTranslate
    {
        public Guid Id { get; set; }

        public string PoiId { get; set; }

        public string LangCode { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime Created { get; set; }
    }
}
