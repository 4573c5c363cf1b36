/*
 * Turns app data into Google Maps overlays: it picks the map style and type from settings, fits a
 * span around pins, and builds route polylines and POI pins. Route polylines come from Google
 * directions JSON (cached on disk by URL file name) or from encoded strings, and are split into a
 * travelled part and a remaining part. Game routes and game pins are driven by the shared
 * QuizBindable progression and the CurrentAmountOfQuestionsDisplayed counter. Pins carry the POI
 * id in Tag, which later calls use to find and recolour them; every route line gets the Tag
 * "POLYLINE".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Controls;
using LayersAppV3.Core.Mvvm.Interfaces;
using Newtonsoft.Json;
using SelneNor.Core.Mvvm.Interfaces;
using LayersDTO;
using LayersDTO.Templating;
using LayersAppV3.Core.Utilities;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using LayersAppV3.Core.Resources;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.PersonalPoi;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Theme;
using Position = Xamarin.Forms.GoogleMaps.Position;
using PersonalRoute = LayersDTO.PersonalRoute;

namespace LayersAppV3.Core.Helpers
{
    public static class MapHelper
    {    
        #region Map styling

        /// <summary>
        /// Loads one of two embedded JSON styles, light or dark. DynamicMapColor takes priority
        /// over DisplayMode and chooses by local clock time alone.
        /// </summary>
        public static MapStyle GetMapStyle(Assembly assembly, IAppSettings settings)
        {
            if (settings.DynamicMapColor)
            {
                // Both bounds are exclusive, so light runs from just after 08:00 to just before
                // 20:00; at exactly 08:00:00 or 20:00:00 the dark style is chosen.
                if (DateTime.Now.TimeOfDay > new TimeSpan(8, 0, 0) && DateTime.Now.TimeOfDay < new TimeSpan(20, 0, 0))
                {
                    return MapStyle.FromJson(ResourceLoader.GetEmbeddedResourceString(assembly, "MapStyle.json"));
                }

                return MapStyle.FromJson(ResourceLoader.GetEmbeddedResourceString(assembly, "MapStyleDark.json"));
            }
            
            // Any DisplayMode not matched below, for example Satellite, falls through to the light
            // style at the end.
            switch (settings.DisplayMode)
            {
                case DisplayMode.Automatic:
                    return MapStyle.FromJson(
                        CoreInit.MapTheme == Theme.Theme.Dark
                            ? ResourceLoader.GetEmbeddedResourceString(assembly, "MapStyleDark.json")
                            : ResourceLoader.GetEmbeddedResourceString(assembly, "MapStyle.json"));
                case DisplayMode.Dark:
                    return MapStyle.FromJson(
                        ResourceLoader.GetEmbeddedResourceString(assembly, "MapStyleDark.json"));
                case DisplayMode.Light:
                    return MapStyle.FromJson(
                        ResourceLoader.GetEmbeddedResourceString(assembly, "MapStyle.json"));
            }

            return MapStyle.FromJson(ResourceLoader.GetEmbeddedResourceString(assembly, "MapStyle.json"));
        }

        /// <summary>
        /// Satellite mode is the only case that gives Hybrid; DynamicMapColor forces Street even
        /// when Satellite is selected, matching GetMapStyle's priority.
        /// </summary>
        public static MapType GetMapType(IAppSettings settings)
        {
            if (settings.DynamicMapColor)
                return MapType.Street;

            return settings.DisplayMode == DisplayMode.Satellite ? MapType.Hybrid : MapType.Street;
        }

        #endregion

        #region Get mapspan

        /// <summary>
        /// Gets the current area between the pins.
        /// </summary>
        /// <returns>The preview area map span.</returns>
        /// <param name="pins">Pins.</param>
        public static MapSpan GetPreviewAreaMapSpan(ObservableCollection<Pin> pins, double distance = 0)
        {
            // No pins means no span; callers must handle a null result.
            if (pins.Count == 0)
                return null;

            // Ascending sort, so this is the smallest latitude and the next line the largest; the
            // pair below does the same for longitude, giving the bounding box of all pins.
            double upperLat = pins.OrderBy(c => c.Position.Latitude).ToList().FirstOrDefault().Position.Latitude;
            double buttomLat = pins.OrderBy(c => c.Position.Latitude).ToList().LastOrDefault().Position.Latitude;

            double leftLon = pins.OrderBy(c => c.Position.Longitude).ToList().FirstOrDefault().Position.Longitude;
            double rightLon = pins.OrderBy(c => c.Position.Longitude).ToList().LastOrDefault().Position.Longitude;

            // The span is centred on the box midpoint, e.g. pins at (52.0, 4.0) and (52.2, 4.4)
            // give a centre of (52.1, 4.2).
            double latitude = (upperLat + buttomLat) / 2;
            double longitude = (leftLon + rightLon) / 2;

            // Any distance below 1, including a passed 0.5, is replaced by the box diagonal in
            // kilometres, so only values of 1 km or more are used as given.
            if (distance < 1) // used with game
            {
                // get max distance to farthest point
                distance = LocationHelper.CalcDistance(upperLat, leftLon, buttomLat, rightLon,
                    LocationHelper.GeoCodeCalcMeasurement.Kilometers);

                // don't go lower then 0.2 radius. 
                if (distance < .2)
                {
                    // A single pin gives a zero diagonal, so without this floor the radius would
                    // collapse to nothing and the map would zoom in as far as it can.
                    distance = 0.2;
                }
            }

            // The diagonal becomes the radius, so the span covers roughly twice the pin box.
            return MapSpan.FromCenterAndRadius(new Position(latitude, longitude), Distance.FromKilometers(distance));
        }

        #endregion

        #region Retrieve routes

        /// <summary>
        /// Recieves the google maps routes from one place to another and draws it on the map. This is called when the game hasn't started yet.
        /// </summary>
        /// <returns>Google maps route</returns>
        /// <param name="url">Uri for retrieving the google maps route.</param>
        /// <param name="userPosition">The user position.</param>
        /// <param name="carouselVisible">if <see langword="true"/> carousel visible.</param>
        public static async Task<ObservableCollection<Polyline>> GetRoute(string url, Plugin.Geolocator.Abstractions.Position userPosition = null,
            bool carouselVisible = false)
        {
            // A null or empty URL gives null rather than an empty collection.
            if (string.IsNullOrEmpty(url))
                return null;

            // May come from the disk cache or a fresh download; null when the download or parse
            // failed.
            GoogleDirectionClass objRoutes = await GetRouteObjectFromUrl(url);

            // Only the first route is checked for points; later routes are decoded below without
            // this check.
            if (objRoutes == null ||
                string.IsNullOrEmpty(objRoutes.Routes?.FirstOrDefault()?.OverviewPolyline?.Points))
                return null;

            var polyLines = new ObservableCollection<Polyline>();

            // Draw routes
            var intRoutesCount = objRoutes.Routes.Count;

            // Each route in the directions response adds its own polylines to the same collection.
            for (var i = 0; i < intRoutesCount; i++)
            {
                // Draw Google route.
                var polyLinePoints = objRoutes.Routes[i].OverviewPolyline.Points;
                // Materialised so that the distance search, Last() and Skip() below all enumerate
                // the same decoded list.
                var lstDecodedPoints = EncodedPointsDecriptor.FnDecodePolylinePoints(polyLinePoints).ToList();

                var polyline = new Polyline();

                // With a known user position and the carousel hidden, the route is split at the
                // user: the part already passed and the part still ahead get different colours.
                if (userPosition != null && !carouselVisible)
                {
                    // Distance from current position 
                    var closestPoint = lstDecodedPoints.OrderBy(p =>
                        GeolocatorUtils.CalculateDistance(userPosition,
                            new Plugin.Geolocator.Abstractions.Position(p.Latitude, p.Longitude),
                            GeolocatorUtils.DistanceUnits.Kilometers)).FirstOrDefault();

                    // FirstOrDefault is null only when the decoded list is empty; returning here
                    // discards any polylines already built for earlier routes.
                    if (closestPoint == null)
                        return null;

                    // Converted to LayersDTO.Position because GetRoutePointsFromPosition takes
                    // that type.
                    var closestPostition = new LayersDTO.Position
                        {Latitude = closestPoint.Latitude, Longitude = closestPoint.Longitude};
                    // The route end is the target of the second half, so the remaining part runs
                    // to the final decoded point.
                    var lastPosition = new LayersDTO.Position
                    {
                        Latitude = lstDecodedPoints.Last().Latitude, Longitude = lstDecodedPoints.Last().Longitude
                    };

                    // Every point from the route start up to and including the point nearest the
                    // user.
                    var passedRoutePart = GetRoutePointsFromPosition(lstDecodedPoints, closestPostition).ToList();
                    //- 1 so that the blue routepart always connects to the grey routepart
                    DrawRoute(polyLines, passedRoutePart, Color.FromHex(Colors.ROUTE_STROKE_2));
                    // Starts at the last point of the passed part, so that point appears in both
                    // lines; the second half then runs to the point nearest the route end.
                    var pointsAfter = GetRoutePointsFromPosition(
                        lstDecodedPoints.Skip(passedRoutePart.Count() - 1),
                        lastPosition);
                    DrawRoute(polyLines, pointsAfter, Color.FromHex(Colors.ROUTE_STROKE));
                }
                else
                {
                    // Without a user position, or while the carousel is visible, the whole route
                    // is drawn in one colour.
                    foreach (var pos in lstDecodedPoints)
                    {
                        polyline.Positions.Add(new Position(pos.Latitude, pos.Longitude));
                    }

                    // Styling after Add still applies because the polyline object itself is stored
                    // in the collection.
                    polyLines.Add(polyline);
                    polyline.StrokeColor = Color.FromHex(Colors.ROUTE_STROKE);
                    polyline.StrokeWidth = 3;
                    polyline.Tag = "POLYLINE";
                }
            }

            return polyLines;
        }

        /// <summary>
        /// Caches the directions JSON in the "Routes" folder under the last URL path segment, so
        /// two URLs ending in the same segment share one cache entry.
        /// </summary>
        public static async Task<GoogleDirectionClass> GetRouteObjectFromUrl(string url)
        {
            var fileName = url.Split('/').Last();

            // LoadFile is used here as returning a local file path, or null when nothing is cached
            // yet.
            var jsonFile = DependencyService.Get<ISaveAndLoad>().LoadFile(fileName, "Routes");
            if (jsonFile == null)
            {
                // Cache miss: download, save, then read back through the same path lookup as a
                // cache hit.
                using (var client = new HttpClient())
                {
                    var uri = new UrlObject {Url = url, Filename = fileName};
                    try
                    {
                        // save and download file for next time game starts
                        var bytes = await client.GetByteArrayAsync(uri.Url);
                        DependencyService.Get<ISaveAndLoad>().SaveFile(uri.Filename, "Routes", bytes);

                        // Reloaded so the deserialisation below reads the file exactly as it was
                        // saved.
                        jsonFile = DependencyService.Get<ISaveAndLoad>().LoadFile(fileName, "Routes");

                        return JsonConvert.DeserializeObject<GoogleDirectionClass>(
                            System.IO.File.ReadAllText(jsonFile));
                    }
                    catch (Exception ex)
                    {
                        // Download, save and parse failures are reported and the method falls
                        // through to return null.
                        Crashes.TrackError(ex);
                    }
                }
            }
            else
            {
                // Cache hit: parsed outside the try block, so a corrupt cached file throws to the
                // caller.
                return JsonConvert.DeserializeObject<GoogleDirectionClass>(System.IO.File.ReadAllText(jsonFile));
            }

            // Only reached after a caught failure on the download path.
            return null;
        }

        /// <summary>
        /// Gets the encoded route from any location data provider and returns a polyline
        /// </summary>
        /// <returns>Google maps route</returns>
        /// <param name="encodedData">Encoded polyline points of the route.</param>
        /// <param name="routeType">Type of the route.</param>
        public static async Task<ObservableCollection<Polyline>> GetRouteFromEncode(string encodedData,
            RouteType routeType)
        {
            // Null or empty input gives null, not an empty collection.
            if (string.IsNullOrEmpty(encodedData))
                return null;

            // Always holds exactly one polyline; the method has no await, so it completes
            // synchronously.
            ObservableCollection<Polyline> polylines = new ObservableCollection<Polyline>();

            //Draw Google route.
            var lstDecodedPoints = EncodedPointsDecriptor.FnDecodePolylinePoints(encodedData);

            //Set up polyline
            var polyline = new Polyline();

            //Fill polyline with positions
            foreach (var pos in lstDecodedPoints)
            {
                polyline.Positions.Add(new Position(pos.Latitude, pos.Longitude));
            }

            polylines.Add(polyline);
            // Only RouteType.Alternative gets the alternative colour; every other route type uses
            // the main stroke.
            polyline.StrokeColor =
                routeType == RouteType.Alternative
                    ? Color.FromHex(Colors.ALTERNATIVEROUTECOLOR)
                    : Color.FromHex(Colors.ROUTE_STROKE);
            polyline.StrokeWidth = 3;
            polyline.Tag = "POLYLINE";

            return polylines;
        }

        /// <summary>
        /// Recieves the google maps routes from one place to another and draws it on the map. This is called when the game has started
        /// </summary>
        /// <returns>Google maps route</returns>
        /// <param name="url">Uri for retrieving the google maps route.</param>
        /// <param name="quizSettings">Settings currently chosen/filled in by the player for the game (used for recoloring the route)</param>
        /// <param name="poiBindables">The poi's that are currently loaded onto the map.</param>
        public static async Task<ObservableCollection<Polyline>> GetRouteForGame(string url,
            QuizBindable quizSettings, ObservableCollection<PoiBindable> poiBindables)
        {
            // Returns null for an empty URL, a missing route, no progression, no POIs or any
            // exception.
            if (string.IsNullOrEmpty(url))
                return null;

            try
            {
                var objRoutes = await GetRouteObjectFromUrl(url);

                // Throws when the fetch returned null; the outer catch turns that into a tracked
                // error and null.
                if (string.IsNullOrEmpty(objRoutes.Routes?.FirstOrDefault().OverviewPolyline?.Points))
                    return null;

                var polylines = new ObservableCollection<Polyline>();

                // Draw map routes by path connecting POIs in collected order
                if (quizSettings.Progresion > 0 && poiBindables != null && poiBindables.Any())
                {
                    // When last page of a game poi resolves to true CurrentAmountOfQuestionsDisplayed is increased already once - decrease it if it is
                    if (quizSettings.Progresion >= poiBindables.Count(c => c.Templates.TemplatesHaveQuestionTemplate()))
                        quizSettings.Progresion = poiBindables.Count(c => c.Templates.TemplatesHaveQuestionTemplate()) - 1;

                    PoiBindable previousPoi = null;
                    // Only POIs with a question template count; the index is the current target
                    // POI. E.g. progression 2 with four question POIs targets the third one.
                    var lastPoi = quizSettings.Progresion > poiBindables.Count() - 1 ? poiBindables.Where(c => c.Templates.TemplatesHaveQuestionTemplate()).LastOrDefault() : poiBindables.Where(c => c.Templates.TemplatesHaveQuestionTemplate()).ToList()[quizSettings.Progresion];

                    // The previous POI marks the end of the part already walked, e.g. progression
                    // 2 uses the second question POI.
                    if (quizSettings.Progresion > 0)
                        previousPoi = poiBindables.Where(c => c.Templates.TemplatesHaveQuestionTemplate()).ToList()[quizSettings.Progresion - 1];

                    // Draw Google route.
                    var intRoutesCount = objRoutes.Routes.Count;

                    // Each route is split the same way, so one directions response with several
                    // routes yields two lines per route.
                    for (var i = 0; i < intRoutesCount; i++)
                    {
                        var decodedPoints = EncodedPointsDecriptor.FnDecodePolylinePoints(objRoutes.Routes[i]
                            .OverviewPolyline.Points);

                        // Route start to the point nearest the previous POI is drawn as travelled;
                        // from there to the point nearest the target POI in the normal colour.
                        // Points after the target are not drawn.
                        if (previousPoi != null)
                        {
                            var points = GetRoutePointsFromPosition(
                                decodedPoints, previousPoi.Position);
                            DrawRoute(polylines, points, Color.FromHex(Colors.ROUTE_STROKE_2));
                            var pointsAfter = GetRoutePointsFromPosition(
                                decodedPoints.Skip(points.Count() - 1),
                                lastPoi.Position);
                            DrawRoute(polylines, pointsAfter, Color.FromHex(Colors.ROUTE_STROKE));
                        }
                        else
                        {
                            // Previous POI is null only when the clamp left progression at 0, in
                            // which case the whole route is drawn in the normal colour.
                            DrawRoute(polylines, decodedPoints, Color.FromHex(Colors.ROUTE_STROKE));
                        }
                    }

                    return polylines;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        /// <summary>
        /// Recieves the google maps routes from one place to another and draws it on the map. This is called when the AR game has started
        /// </summary>
        /// <returns>Google maps route</returns>
        /// <param name="url">Uri for retrieving the google maps route.</param>
        /// <param name="quizSettings">Settings currently chosen/filled in by the player for the game (used for recoloring the route)</param>
        /// <param name="pois">The poi's that are currently loaded onto the map.</param>
        public static async Task<ObservableCollection<Polyline>> GetRouteForAr(string url, QuizBindable quizSettings, List<Poi> pois)
        {
            // Same flow as GetRouteForGame, but counting Story POIs from plain Poi objects.
            if (string.IsNullOrEmpty(url))
                return null;

            try
            {
                var objRoutes = await GetRouteObjectFromUrl(url);

                if (objRoutes == null ||
                    string.IsNullOrEmpty(objRoutes.Routes?.FirstOrDefault()?.OverviewPolyline?.Points))
                    return null;

                var polylines = new ObservableCollection<Polyline>();

                // Draw map routes by path connecting POIs in collected order
                if (quizSettings.Progresion > 0 && pois != null && pois.Any())
                {
                    // A local copy, so clamping here leaves quizSettings untouched.
                    var progression = quizSettings.Progresion;

                    // Keep the progression within the number of story pois
                    if (progression >= pois.Count(c => c.Type == PoiType.Story))
                        progression = pois.Count(c => c.Type == PoiType.Story) - 1;

                    Poi previousPoi = null;
                    // Indexes Story POIs only; e.g. progression 1 targets the second Story POI and
                    // the previous POI is the first.
                    var lastPoi = progression > pois.Count() - 1 ? pois.LastOrDefault(c => c.Type == PoiType.Story) : pois.Where(c => c.Type == PoiType.Story).ToList()[progression];

                    if (progression > 0)
                        previousPoi = pois.Where(c => c.Type == PoiType.Story).ToList()[progression - 1];

                    // Draw Google route.
                    var intRoutesCount = objRoutes.Routes.Count;

                    // For each route the travelled part runs up to the previous Story POI and the
                    // remaining part up to the target Story POI.
                    for (var i = 0; i < intRoutesCount; i++)
                    {
                        var decodedPoints = EncodedPointsDecriptor.FnDecodePolylinePoints(objRoutes.Routes[i]
                            .OverviewPolyline.Points);

                        // Null only when progression was clamped to 0, and then the route is drawn
                        // whole in the normal colour.
                        if (previousPoi != null)
                        {
                            var points = GetRoutePointsFromPosition(
                                decodedPoints, previousPoi.Position);
                            DrawRoute(polylines, points, Color.FromHex(Colors.ROUTE_STROKE_2));
                            // Skip(count - 1) starts the second line at the split point so both
                            // parts meet.
                            var pointsAfter = GetRoutePointsFromPosition(
                                decodedPoints.Skip(points.Count() - 1),
                                lastPoi.Position);
                            DrawRoute(polylines, pointsAfter, Color.FromHex(Colors.ROUTE_STROKE));
                        }
                        else
                        {
                            DrawRoute(polylines, decodedPoints, Color.FromHex(Colors.ROUTE_STROKE));
                        }
                    }

                    // Returned only inside the progression branch; every other path ends with
                    // null.
                    return polylines;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        #endregion

        #region Personal route retrieval

        /// <summary>
        /// Replaces the collection's contents with one decoded line, because AddPolylines clears
        /// the collection before adding.
        /// </summary>
        public static async Task AddRouteFromCoordinates(this ObservableCollection<Polyline> polylines, PersonalRoute.CoordinatesPersonalRoute coordinatesPersonalRoute,
            RouteType routeType)
        {
            // Decoded outside the try, so a malformed string throws to the caller instead of being
            // tracked.
            var locations = EncodedPointsDecriptor.FnDecodePolylinePoints(coordinatesPersonalRoute.GeometryEncoded);

            try
            {
                // Main gets the main stroke; every other route type gets the alternative colour.
                var color = routeType == RouteType.Main ? Colors.ROUTE_STROKE : Colors.ALTERNATIVEROUTECOLOR;
                AddPolylines(polylines, locations, color);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        #endregion

        /// <summary>
        /// Shows pins on the map from the layer's POI positions configured in the DB.
        /// </summary>
        /// <param name="layer">Layer that is loaded.</param>
        /// <param name="pins">Pins that are currently on the map.</param>
        /// <param name="openPagesCommand">Open pages command for thumbnail items.</param>
        /// <param name="quizSettings">Quiz settings for the opened game.</param>
        /// <returns></returns>
        public static async Task<ObservableRangeCollection<PoiBindable>> ShowPinsOnMapReturnPoiBindables(Layer layer,
            ObservableCollection<Pin> pins, IAsyncDelegateCommand<PoiBindable> openPagesCommand,
            QuizBindable quizSettings = null)
        {
            // Null Pois give null, while a layer with no POIs gives an empty collection.
            var bindables = new ObservableRangeCollection<PoiBindable>();
            
            if (layer.Pois == null)
                return null;

            foreach (var poi in layer.Pois)
            {
                // Non-game layers get a pin for every POI.
                if (!layer.IsGame)
                {
                    bindables.Add(await AddPinToMap(pins, poi, openPagesCommand));
                }
                else
                {
                    // In game layers only POIs with a question template are limited by
                    // progression; POIs without one are always pinned.
                    if ((poi.Templates != null) &&
                        poi.Templates.TemplatesHaveQuestionTemplate())
                    {
                        // Overwrite poi config with custom category type so that the proper icons and configs are loaded for this poi
                        poi.PoiCategory = PoiAndLayerCategory.Game;

                        // Lifted nullable comparison: with null quizSettings both sides are null
                        // and the result is false, so question POIs are skipped. Otherwise a
                        // counter starting at 0 with progression 1 pins the first two question
                        // POIs.
                        if (quizSettings?.CurrentAmountOfQuestionsDisplayed <= quizSettings?.Progresion)
                        {
                            bindables.Add(await AddPinToMap(pins, poi, openPagesCommand));
                            // The counter lives in quizSettings and is shared with NormalGamePoi,
                            // so repeated calls continue from where the last one stopped.
                            quizSettings.CurrentAmountOfQuestionsDisplayed++;
                        }
                    }
                    else
                    {
                        bindables.Add(await AddPinToMap(pins, poi, openPagesCommand));
                    }
                }
            }

            return bindables;
        }

        /// <summary>
        /// Shows pins on the map from messages.
        /// </summary>
        /// <param name="personalPois">Personal pois.</param>
        /// <param name="pins">Pins that are currently on the map.</param>
        /// <param name="openPagesCommand">Open pages command for thumbnail items.</param>
        /// <param name="messagePoiType">Type of the message poi.</param>
        /// <returns></returns>
        public static ObservableRangeCollection<PoiBindable> ShowPinsOnMapReturnPoiBindablesMessages(
            List<PersonalPoi> personalPois, ObservableCollection<Pin> pins,
            IAsyncDelegateCommand<PoiBindable> openPagesCommand, MessagePoiType messagePoiType)
        {
            // Null input gives null; an empty list gives an empty collection.
            if (personalPois == null)
                return null;

            var bindables = new ObservableRangeCollection<PoiBindable>();

            foreach (var poi in personalPois)
            {
                // Each message POI gets a pin whose tag includes the message type.
                bindables.Add(AddPinMessageToMap(pins, poi, openPagesCommand, messagePoiType));
            }

            return bindables;
        }

        /// <summary>
        /// Adds the game pois.
        /// </summary>
        /// <param name="layer">Layer.</param>
        /// <param name="pins">Pins.</param>
        /// <param name="openPagesCommand">Open pages command.</param>
        /// <param name="quizSettings">Quiz settings.</param>
        /// <param name="poiBindables">Poi bindables.</param>
        /// <param name="openedPois">Opened pois.</param>
        /// <returns>The game pois.</returns>
        public static async Task<List<PoiBindable>> AddGamePois(Layer layer, ObservableCollection<Pin> pins,
            IAsyncDelegateCommand<PoiBindable> openPagesCommand, QuizBindable quizSettings,
            ObservableRangeCollection<PoiBindable> poiBindables, List<PoiEntity> openedPois = null)
        {
            // Only newly pinned POIs are returned; existing pins refreshed by NormalGamePoi are
            // not included.
            var bindables = new List<PoiBindable>();
            // Counts Story POIs already passed in layer order; ArGamePoi compares it with the
            // progression.
            var storyPoiIndex = 0;

            // A layer that is neither a game nor an AR game produces an empty list.
            foreach (var poi in layer.Pois)
            {
                // Normal game - one treasure hunt with templates that counts towards question tally
                if (layer.IsGame)
                {
                    await NormalGamePoi(pins, poi, quizSettings, bindables, poiBindables, openPagesCommand);
                }
                // Ar Game is a vertical treasure hunt where certain POI's may be just visuals, 
                // game is complete when challenge poi is reached last
                else if (layer.IsArGame)
                {
                    // True means the walk has gone past the current Story stage, so later POIs in
                    // the list are never considered.
                    if (await ArGamePoi(pins, poi, quizSettings, bindables, poiBindables, openPagesCommand, storyPoiIndex, openedPois))
                    {
                        break;
                    }

                    // Incremented after the call, so a Story POI is judged with the count of Story
                    // POIs before it.
                    if (poi.Type == PoiType.Story)
                        storyPoiIndex++;
                }
            }

            return bindables;
        }

        /// <summary>
        /// This function provides the game when the gametype is AR, where only story pois are counted in the progression
        /// </summary>
        /// <returns>True when no further pois should be added.</returns>
        private static async Task<bool> ArGamePoi(ObservableCollection<Pin> pins, Poi poi, QuizBindable quizSettings, 
            List<PoiBindable> bindables, ObservableRangeCollection<PoiBindable> poiBindables, 
            IAsyncDelegateCommand<PoiBindable> openPagesCommand, int storyPoiIndex, List<PoiEntity> poiEntities)
        {
            // Only POIs while the index equals the progression are pinned. E.g. progression 1 with
            // order S0, C, S1, C2: S0 is skipped, C and S1 are pinned, and C2 (index 2) stops the
            // loop.
            if (storyPoiIndex < quizSettings.Progresion)
                return false;

            // Past the current stage; the caller stops iterating.
            if (quizSettings.Progresion < storyPoiIndex)
                return true;

            // Skip challenges that have already been opened.
            if (poiEntities != null && poi.Type == PoiType.Challenge)
            {
                // A challenge whose id is among the opened entities gets no pin, but the walk
                // continues.
                if (poiEntities.Any(c => c.Id.Equals(poi.Id)))
                    return false;
            }

            bindables.Add(await AddPinToMap(pins, poi, openPagesCommand));
            return false;
        }

        /// <summary>
        /// This function provides the game when the gametype is Normal, where pois are counted in the progression
        /// </summary>
        /// <returns>The Normal Game POI</returns>
        private static async Task NormalGamePoi(ObservableCollection<Pin> pins, Poi poi, QuizBindable quizSettings, 
            List<PoiBindable> bindables, ObservableRangeCollection<PoiBindable> poiBindables, 
            IAsyncDelegateCommand<PoiBindable> openPagesCommand)
        {
            // A pin tagged with this POI's id already exists, so no second pin is added; at most
            // its icon and category are refreshed.
            if (pins.Any(c => c.Tag.ToString() == poi.Id))
            {
                // Only these three categories trigger a refresh; other existing pins are left as
                // they are.
                if ((poi.PoiCategory == PoiAndLayerCategory.AnsweredRight ||
                     poi.PoiCategory == PoiAndLayerCategory.AnsweredWrong) ||
                    poi.PoiCategory == PoiAndLayerCategory.Game)
                {
                    var pin = pins.FirstOrDefault(c => c.Tag.ToString() == poi.Id);
                    if (pin != null)
                    {
                        // The icon is rendered and decoded off the UI thread.
                        var iconStream = await Task.Run(async () =>
                        {
                            var service = DependencyService.Get<ISkiaPoi>();
                            var stream = await service.GetPoi(poi.PoiCategory, false, poi.PoiAvailability);

                            return BitmapDescriptorFactory.FromStream(stream);
                        });

                        // Pin properties are changed on the main thread because the pin is already
                        // on the map.
                        await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => pin.Icon = iconStream);
                    }

                    // Keeps the bindable's category in step with the new icon so the UI and pin
                    // agree.
                    var poiBindableToChange = poiBindables?.FirstOrDefault(c => c.Id == poi.Id);
                    if (poiBindableToChange != null)
                        poiBindableToChange.PoiCategory = poi.PoiCategory;
                }

                return;
            }

            // POIs without a question template are never pinned by this path.
            if (poi.Templates?.TemplatesHaveQuestionTemplate() == true)
            {
                // Same shared counter rule as ShowPinsOnMapReturnPoiBindables: pins appear while
                // the displayed count is at or below progression.
                if (quizSettings.CurrentAmountOfQuestionsDisplayed <= quizSettings.Progresion)
                {
                    bindables.Add(await AddPinToMap(pins, poi, openPagesCommand));
                    quizSettings.CurrentAmountOfQuestionsDisplayed++;
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the pin to map.
        /// </summary>
        /// <returns>The pin to map.</returns>
        /// <param name="pins">Pins.</param>
        /// <param name="poi">Poi.</param>
        /// <param name="openPagesCommand">Open pages command.</param>
        public static async Task<PoiBindable> AddPinToMap(ObservableCollection<Pin> pins,
            Poi poi, IAsyncDelegateCommand<PoiBindable> openPagesCommand)
        {
            // Regular POIs use a category icon that reflects availability; every other POI type
            // gets an AR icon chosen by type.
            var imageService = DependencyService.Get<ISkiaPoi>();
            var stream = await 
                (poi.Type == PoiType.Poi ? imageService.GetPoi(poi.PoiCategory, false, poi.PoiAvailability) : imageService.GetArPoi(poi.Type, false));
                
            var icon = BitmapDescriptorFactory.FromStream(stream);

            // Tag carries the POI id, which NormalGamePoi uses to find this pin again.
            pins.Add(new Pin
            {
                Tag = poi.Id,
                Label = string.Empty,
                Position = new Position(poi.Position.Latitude, poi.Position.Longitude),
                Icon = icon
            });

            // A bindable copy of the POI for lists and commands; HasPages is true only for a
            // non-null, non-empty template list.
            var newBindable = new PoiBindable
            {
                Id = poi.Id,
                Description = poi.Description,
                EndDate = poi.EndDate,
                HasPages = poi.Templates?.Any() == true,
                LayerId = poi.LayerId,
                Position = poi.Position,
                Radius = poi.Radius,
                ImageUrl = GetPoiImageUrl(poi),
                QuestionAnswered = poi.QuestionAnswered,
                SortOrder = poi.SortOrder,
                StartDate = poi.StartDate,
                Title = poi.Title,
                TemplateCount = poi.TemplateCount,
                Templates = poi.Templates,
                TemplateIcons = GetTemplateIcons(poi.Templates).ToObservableCollection(),
                OpenPagesCommand = openPagesCommand,
                PoiAvailability = poi.PoiAvailability,
                Type = poi.Type,
                PoiCategory = poi.PoiCategory,
                StartingSceneId = poi.StartingSceneId,
                GameThemed = poi.Type != PoiType.Poi
            };

            return newBindable;
        }

        /// <summary>
        /// One icon per distinct template kind, so a POI with three quiz templates shows a single
        /// quiz icon.
        /// </summary>
        public static IEnumerable<TemplateIcon> GetTemplateIcons(IEnumerable<BaseTemplate> templates)
        {
            // A set, because VideoPlayer and Video map to the same glyph and should appear once.
            var icons = new HashSet<string>();

            foreach (var t in templates ?? Enumerable.Empty<BaseTemplate>())
            {
                string iconText = null;

                switch (t.TemplateId)
                {
                    case TemplateId.VideoPlayer:
                        iconText = "\uF03E";
                        break;
                    case TemplateId.Video:
                        iconText = "\uF03E";
                        break;
                    case TemplateId.Quiz:
                        iconText = "\uF008";
                        break;
                    case TemplateId.Augmented:
                        iconText = "\uF001";
                        break;
                }

                // Template kinds not listed above add no icon.
                if (iconText != null)
                    icons.Add(iconText);
            }

            // Sorted by string value so the icon order does not depend on template order.
            var list = icons.OrderBy(i => i).Select(i => new TemplateIcon(i)).AsEnumerable();

            return list;
        }

        /// <summary>
        /// Gets the poi image URL.
        /// </summary>
        /// <returns>The poi image URL.</returns>
        /// <param name="poi">Poi.</param>
        public static string GetPoiImageUrl(Poi poi)
        {
            // Returns the first usable image in template and record order, or null when none has
            // one.
            foreach (var t in poi.Templates ?? Enumerable.Empty<BaseTemplate>())
            {
                var records = t.Records;
                foreach (var r in records ?? Enumerable.Empty<TemplateRecord>())
                {
                    // A plain image field with non-blank content wins at once.
                    if (r.Field == TemplateField.Image && !string.IsNullOrWhiteSpace(r.Content))
                    {
                        return r.Content;
                    }
                    else if (r.Field == TemplateField.ImageList)
                    {
                        // Starts as an empty list so a parse failure below leaves a value that the
                        // check treats as "no image".
                        var images = new List<string>();
                        
                        try
                        {
                            // Deserialising a JSON null leaves images null, which the check below
                            // passes over. A parse failure keeps the empty list, so the
                            // search moves on.
                            images = JsonConvert.DeserializeObject<List<string>>(r.Content);
                        }
                        catch (Exception e)
                        {
                            // The template id and raw content go with the report so the bad record
                            // can be found.
                            var properties = new Dictionary<string, string>
                            {
                                {"TemplateId", t.Id},
                                {"Content", r.Content}
                            };

                            var jsonException = new JsonSerializationException("Something went wrong while trying to parse ImageList template record", e);
                            
                            Crashes.TrackError(jsonException, properties);
                        }
                        
                        // E.g. records ImageList "[]" then Image "x.png": the empty list is
                        // skipped here and the next record returns "x.png".
                        if (images == null || !images.Any())
                        {
                            continue;
                        }

                        // Only the first image of the list is used.
                        return images.First();
                    }
                    
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the pin message to map.
        /// </summary>
        /// <returns>The pin message to map.</returns>
        /// <param name="pins">Pins.</param>
        /// <param name="poi">Poi.</param>
        /// <param name="openPagesCommand">Open pages command.</param>
        /// <param name="messagePoiType">Message poi type.</param>
        private static PoiBindable AddPinMessageToMap(ObservableCollection<Pin> pins, PersonalPoi poi,
            IAsyncDelegateCommand<PoiBindable> openPagesCommand, MessagePoiType messagePoiType)
        {
            // The tag joins the POI id and message type, so one id can have separate pins per
            // message type and these tags never equal a plain POI id.
            pins.Add(new Pin
            {
                Tag = poi.Id + "-" + messagePoiType,
                Label = string.Empty,
                Position = new Position(poi.Position.Latitude, poi.Position.Longitude),
                Icon = BitmapDescriptorFactory.FromView(ViewFactory.Instance.CreateView(
                    new PersonalPoiPoiViewModel(false, messagePoiType)))
            });

            var newBindable = new PoiBindable
            {
                Id = poi.Id,
                Description = poi.Description,
                EndDate = poi.EndDate,
                HasPages = true,
                LayerId = poi.LayerId,
                PoiCategory = poi.PoiCategory,
                Position = poi.Position,
                Radius = poi.Radius,
                QuestionAnswered = poi.QuestionAnswered,
                SortOrder = poi.SortOrder,
                StartDate = poi.StartDate,
                Title = poi.Title,
                TemplateCount = poi.TemplateCount,
                Templates = poi.Templates,
                OpenPagesCommand = openPagesCommand,
                ImageUrl = poi.LayerImageUrl,
                UserFrom = poi.UserFrom,
                UserNameFrom = poi.UserNameFrom,
                MessageType = messagePoiType,
                PoiAvailability = poi.PoiAvailability,
                Type = poi.Type,
                StartingSceneId = poi.StartingSceneId
            };

            return newBindable;
        }

        /// <summary>
        /// Draws the google maps route.
            /// </summary>
            /// <param name="polylines">Polylines.</param>
            /// <param name="decodedPoints">Decoded points.</param>
        private static void DrawRoute(this ObservableCollection<Polyline> polylines, IEnumerable<Location> decodedPoints, Color color)
        {
            // Each call appends a new line; existing lines stay, unlike AddPolylines.
            var polyLine = new Polyline();

            foreach (var pos in decodedPoints)
            {
                polyLine.Positions.Add(new Position(pos.Latitude, pos.Longitude));
            }

            polylines.Add(polyLine);
            polyLine.StrokeColor = color;
            polyLine.StrokeWidth = 3;
            // All route lines share this tag, which tells them apart from other map overlays.
            polyLine.Tag = "POLYLINE";
        }

        private static void AddPolylines(this ObservableCollection<Polyline> polylines, IEnumerable<Location> coordinates, string? color = null)
        {
            // Null color falls back to the main route stroke.
            var polyLine = new Polyline();

            foreach (var pos in coordinates)
            {
                polyLine.Positions.Add(new Position(pos.Latitude, pos.Longitude));
            }

            polyLine.StrokeColor = color == null ? Color.FromHex(Colors.ROUTE_STROKE) : Color.FromHex(color);
            polyLine.StrokeWidth = 3;
            polyLine.Tag = "POLYLINE";
            // Cleared just before adding, so the collection ends with exactly this one line.
            polylines.Clear();
            polylines.Add(polyLine);
        }

        /// <summary>
        /// Gets the route points from a position.
        /// </summary>
        /// <param name="decodedPoints">The encoded route points</param>
        /// <param name="position">The Position the player is at.</param>
        /// <returns></returns>
        private static IEnumerable<Location>? GetRoutePointsFromPosition(IEnumerable<Location> decodedPoints,
            LayersDTO.Position position)
        {
            // Distance from the position to every decoded point, in the same order as the points.
            var arrDistances = new List<double>();
            foreach (var point in decodedPoints)
            {
                arrDistances.Add(LocationHelper.CalcDistance(position.Latitude, position.Longitude, point.Latitude, point.Longitude));
            }

            // Min throws on an empty list, so callers need at least one decoded point.
            var smallestDist = arrDistances.Min();
            // IndexOf gives the first point at the smallest distance when several are equally
            // near.
            var index = arrDistances.IndexOf(smallestDist);

            if (index != decodedPoints.Count())
            {
                // Inclusive prefix: e.g. distances [5, 2, 3] give index 1 and the first two
                // points.
                return decodedPoints.Take(index + 1);
            }

            return null;
        }

        #region flags and routemarkers

        /// <summary>
        /// Icons are generated one after another, and each node's number and route type pick its
        /// waypoint image.
        /// </summary>
        public static async Task ShowRouteNodesOnMap(ObservableCollection<Pin> pins,
            List<RouteNodePoi> routeNodePois)
        {
            foreach (var node in routeNodePois)
            {
                // Added directly on the calling thread; the node id becomes the tag.
                pins.Add(new Pin()
                {
                    Position = new Position(node.Latitude, node.Longitude),
                    Label = string.Empty,
                    Tag = node.Id,
                    Icon = BitmapDescriptorFactory.FromStream(
                        await DependencyService.Get<IWaypointPin>().GetWaypoint(node.NodeNumber, false, node.RouteType))
                });
            }
        }

        public static async Task DrawFinishFlagOnMap(ObservableCollection<Pin> pins, double latitude,
            double longitude, string color)
        {
            // The fixed tag "FinishFlag" lets the flag be found later; ZIndex -1 places it below
            // pins with a higher ZIndex.
            var flagPin = new Pin()
            {
                Tag = "FinishFlag",
                Label = string.Empty,
                ZIndex = -1,
                Position = new Position(latitude, longitude),
                Icon = BitmapDescriptorFactory.FromStream(
                    await DependencyService.Get<ISkiaFinishFlag>().GetFlag(color))
            };

            // Queued on the main thread and not awaited, so the flag may not be in pins yet when
            // this task completes.
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => pins.Add(flagPin));
        }

        #endregion

        public static bool PositionsAreEqual(Position firstPosition, Position lastPosition)
        {
            // A difference at or below 0 holds only for exactly equal values, so this is an exact
            // match on both coordinates.
            var latIsSame = Math.Abs(firstPosition.Latitude - lastPosition.Latitude) <= 0;
            var lonIsSame = Math.Abs(firstPosition.Longitude - lastPosition.Longitude) <= 0;

            return latIsSame && lonIsSame;
        }

        /// <summary>
        /// Returns the nearest openable, unopened POI whose radius contains the user.
        /// </summary>
        public static PoiBindable GetClosestPoi(this ObservableRangeCollection<PoiBindable> poiBindables, Plugin.Geolocator.Abstractions.Position userPosition, List<string> openedPois)
        {
            // Find the closest unopened POI within its radius
            var candidates = poiBindables
                .Select(p => new
                {
                    p.Id,
                    p.OpenPossible,
                    p.Radius,
                    p.Position,
                    Distance = userPosition.GetDistance(p.Position)
                })
                .Where(p => openedPois.All(op => op != p.Id))
                .Where(p => p.OpenPossible)
                .Where(p => p.Radius != 0)
                .Where(p => p.Distance < p.Radius)
                .OrderBy(p => p.Distance);

            // Null when nothing qualifies; the lookup below then matches only a bindable whose Id
            // is null.
            var closestPoiId = candidates
                .FirstOrDefault()?.Id;

            // Resolved back to the original bindable, because the candidates are anonymous
            // projections.
            var closestPoi = poiBindables.FirstOrDefault(p => p.Id == closestPoiId);

            return closestPoi;
        }
    }
}
