/*
 * Maps between the DTO types and the database entity types in both directions, as extension
 * methods. Enums are stored as ints and Guids as strings, while nested collections are stored as
 * JSON text or not at all. Child objects that are not stored are passed back in by the caller when
 * converting from an entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LayersAppV3.Core.DataAccess.Entities;
using LayersDTO;
using LayersDTO.Templating;
using Newtonsoft.Json;

namespace LayersAppV3.Core.Utilities
{
    public static class EntityConversions
    {

        /// <summary>
        /// Records are stored as a JSON string and SceneId as its string form or null.
        /// OfflineArUrls becomes JSON only when present, so a null stays null rather than turning
        /// into the text "null".
        /// </summary>
        public static TemplateEntity TemplateToEntity(this BaseTemplate template)
        {
            return new TemplateEntity
            {
                Id = template.Id,
                PoiId = template.PoiId,
                TemplateId = (int)template.TemplateId,
                JsonContent = JsonConvert.SerializeObject(template.Records),
                SceneId = template.SceneId?.ToString(),
                TemplateReferenceId = template.TemplateReferenceId,
                OfflineArUrls = template.OfflineArUrls != null ? JsonConvert.SerializeObject(template.OfflineArUrls) : null
            };
        }

        /// <summary>
        /// Position is flattened into two columns and must not be null. PoiCategory and Type are
        /// stored as their int values. Templates are not stored; EntityToPoi takes them as a
        /// separate argument.
        /// </summary>
        public static PoiEntity PoiToEntity(this Poi poi)
        {
            return new PoiEntity
            {
                Id = poi.Id,
                LayerId = poi.LayerId,
                Description = poi.Description,
                Title = poi.Title,
                StartDate = poi.StartDate,
                EndDate = poi.EndDate,
                Latitude = poi.Position.Latitude,
                Longitude = poi.Position.Longitude,
                LayerImageUrl = poi.LayerImageUrl,
                LayerPoiImageUrl = poi.LayerPoiImageUrl,
                LayerPoiSelectedImageUrl = poi.LayerPoiSelectedImageUrl,
                PoiCategory = (int)poi.PoiCategory,
                QuestionAnswered = poi.QuestionAnswered,
                Radius = poi.Radius,
                Type = (int)poi.Type,
                StartingSceneId = poi.StartingSceneId?.ToString(),
            };
        }

        /// <summary>
        /// Pois and PoiCount are not stored, and Updated is kept as UpdateTimeStamp. EntityToLayer
        /// rebuilds both from the pois passed to it.
        /// </summary>
        public static LayerEntity LayerToEntity(this Layer layer)
        {
            return new LayerEntity
            {
                Id = layer.Id,
                Category = layer.Category,
                CompanyBackgroundHex = layer.CompanyBackgroundHex,
                CompanyName = layer.CompanyName,
                CompanyPicture = layer.CompanyPicture,
                Description = layer.Description,
                ImageUrl = layer.ImageUrl,
                IsGame = layer.IsGame,
                LayerCategory = (int)layer.LayerCategory,
                Name = layer.Name,
                OfflineRouteString = layer.OfflineRouteString,
                PoiSelectedUrl = layer.PoiSelectedUrl,
                PoiUrl = layer.PoiUrl,
                RouteJsonUrl = layer.RouteJsonUrl,
                Size = layer.Size,
                UpdateTimeStamp = layer.Updated,
                IsArGame = layer.IsArGame

            };
        }

        /// <summary>
        /// templates defaults to null and is assigned as given. An empty StartingSceneId gives
        /// null, while text that is not a Guid throws FormatException.
        /// </summary>
        public static Poi EntityToPoi(this PoiEntity poi, IEnumerable<BaseTemplate> templates = default)
        {
            return new Poi
            {
                Id = poi.Id,
                Title = poi.Title,
                Position = new Position
                {
                    Latitude = poi.Latitude,
                    Longitude = poi.Longitude
                },
                Radius = poi.Radius,
                LayerId = poi.LayerId,
                LayerImageUrl = poi.LayerImageUrl,
                LayerPoiImageUrl = poi.LayerPoiImageUrl,
                LayerPoiSelectedImageUrl = poi.LayerPoiSelectedImageUrl,
                Description = poi.Description,
                QuestionAnswered = poi.QuestionAnswered,
                PoiCategory = (PoiAndLayerCategory)poi.PoiCategory,
                StartDate = poi.StartDate,
                EndDate = poi.EndDate,
                Templates = templates,
                Type = (PoiType)poi.Type,
                StartingSceneId = poi.StartingSceneId.ToOptionalGuid()
            };
        }

        /// <summary>
        /// Json.NET rejects null input, so a missing JsonContent is replaced by an empty string,
        /// which yields null Records instead of an exception.
        /// </summary>
        public static BaseTemplate EntityToTemplate(this TemplateEntity template)
        {
            return new BaseTemplate
            {
                Id = template.Id,
                PoiId = template.PoiId,
                TemplateId = (TemplateId)template.TemplateId,
                Records = JsonConvert.DeserializeObject<List<TemplateRecord>>(template.JsonContent??""),
                SceneId = template.SceneId.ToOptionalGuid(),
                TemplateReferenceId=template.TemplateReferenceId,
                OfflineArUrls = template.OfflineArUrls != null ? JsonConvert.DeserializeObject<ArObjectUrl>(template.OfflineArUrls) : null,

            };
        }

        /// <summary>
        /// PoiCount is derived from pois and is 0 when none are given; e.g. three pois give 3.
        /// Count() enumerates the sequence here, and Pois keeps the same sequence, so a deferred
        /// query runs again when Pois is read.
        /// </summary>
        public static Layer EntityToLayer(this LayerEntity layer, IEnumerable<Poi> pois = default)
        {
            return new Layer
            {
                Id = layer.Id,
                Name = layer.Name,
                Category = layer.Category,
                CompanyBackgroundHex = layer.CompanyBackgroundHex,
                LayerCategory = (PoiAndLayerCategory)layer.LayerCategory,
                CompanyName = layer.CompanyName,
                CompanyPicture = layer.CompanyPicture,
                Description = layer.Description,
                Size = layer.Size,
                Updated = layer.UpdateTimeStamp,
                ImageUrl = layer.ImageUrl,
                PoiUrl = layer.PoiUrl,
                PoiSelectedUrl = layer.PoiSelectedUrl,
                RouteJsonUrl = layer.RouteJsonUrl,
                IsGame = layer.IsGame,
                OfflineRouteString = layer.OfflineRouteString,
                PoiCount = pois != null ? pois.Count() : 0,
                Pois = pois,
                IsArGame = layer.IsArGame
            };
        }

        /// <summary>
        /// The Guid Id is stored as its string form, and EntityToDto parses it back.
        /// </summary>
        public static ArObjectEntity DtoToEntity(this ArObject arObject)
        {
            return new ArObjectEntity
            {
                Id = arObject.Id.ToString(),
                Name = arObject.Name,
                ArObjectIosUrl = arObject.ArObjectIosUrl,
                ArObjectAndroidUrl = arObject.ArObjectAndroidUrl,
                TextureIosUrl = arObject.TextureIosUrl,
                AnimationsJson = arObject.AnimationsJson,
                ImageUrl = arObject.ImageUrl
            };
        }

        /// <summary>
        /// new Guid throws ArgumentNullException for a null Id and FormatException for text that is
        /// not a Guid.
        /// </summary>
        public static ArObject EntityToDto(this ArObjectEntity arObject)
        {
            return new ArObject
            {
                Id = new Guid(arObject.Id),
                Name = arObject.Name,
                ArObjectIosUrl = arObject.ArObjectIosUrl,
                ArObjectAndroidUrl = arObject.ArObjectAndroidUrl,
                TextureIosUrl = arObject.TextureIosUrl,
                AnimationsJson = arObject.AnimationsJson,
                ImageUrl = arObject.ImageUrl
            };
        }
    }
}
