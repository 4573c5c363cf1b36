// Stand-in for the app's "Layers" web service (not to be had here): the layer routes — search with
// its filters, sorting and paging, layers by id, code, owner and profile, sync of downloaded layers,
// the templates of a POI, tags, layers open to messages, live POI availability and reports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LayersApi
{
    public static class LayerRoutes
    {
        public const int PageSize = 5;

        public static void Map(WebApplication app, State s)
        {
            app.MapPost("/api/mobile/layer", async (HttpContext c) =>
            {
                var search = await Http.Body<LayerSearchModel>(c) ?? new LayerSearchModel();
                lock (s) return Http.Ok(Search(s, search, Http.Language(c)));
            });

            app.MapGet("/api/mobile/layer", (HttpContext c) =>
            {
                lock (s)
                {
                    var userId = Http.Query(c, "userId");
                    State.TryParseDouble(Http.Query(c, "latitude"), out var lat);
                    State.TryParseDouble(Http.Query(c, "longitude"), out var lon);
                    var layers = s.Layers.Where(l => l.Published && string.Equals(l.UserId, userId, StringComparison.OrdinalIgnoreCase))
                        .Select(l => WithDistance(State.Output(l, false, Http.Language(c)), new Position { Latitude = lat, Longitude = lon }))
                        .OrderBy(l => l.DistanceToClosestPoi).ToList();
                    return Http.Json(layers);
                }
            });

            app.MapGet("/api/mobile/layer/layerById", (HttpContext c) =>
            {
                lock (s)
                {
                    var layer = s.FindLayer(Http.Query(c, "id"));
                    if (layer == null) return Http.Error(404, "Layer not found", "This layer does not exist (anymore).");
                    return Http.Ok(State.Output(layer, Http.QueryBool(c, "withTemplates"), Http.Language(c), Http.QueryBool(c, "translateAll")));
                }
            });

            app.MapGet("/api/mobile/layer/layerByCode", (HttpContext c) =>
            {
                lock (s)
                {
                    var code = Http.Query(c, "code")?.Trim() ?? "";
                    var layer = s.Codes.TryGetValue(code, out var id) ? s.FindLayer(id) : null;
                    if (layer == null) return Http.Error(404, "Code not found", $"No layer or game has the code {code}.");
                    return Http.Ok(State.Output(layer, true, Http.Language(c)));
                }
            });

            app.MapPost("/api/mobile/layer/Sync", async (HttpContext c) =>
            {
                var known = await Http.Body<List<LayerSyncModel>>(c) ?? new List<LayerSyncModel>();
                lock (s)
                {
                    var changed = known.Select(k => (k, layer: s.FindLayer(k.LayerId)))
                        .Where(x => x.layer != null && ChangedSince(x.layer.Updated, x.k.LastUpdated))
                        .Select(x => State.Output(x.layer, true, null, true)).ToList();
                    return Http.Ok<IEnumerable<Layer>>(changed);
                }
            });

            app.MapGet("/api/Mobile/Template", (HttpContext c) =>
            {
                lock (s)
                {
                    var poi = s.FindPoi(Http.Query(c, "id"));
                    if (poi == null) return Http.Error(404, "Location not found", "This location does not exist (anymore).");
                    var templates = State.Copy(poi.Templates.ToList());
                    foreach (var t in templates) State.Translate(t, Http.Language(c));
                    return Http.Json(templates);
                }
            });

            app.MapGet("/api/Mobile/Layer/Tags", (HttpContext c) =>
            {
                lock (s)
                {
                    int.TryParse(Http.Query(c, "layerType"), out var type);
                    var tags = s.Layers.Where(l => l.Published && OfFlavour(l, (FilteringLayerType)type))
                        .SelectMany(l => l.Tags ?? new List<string>())
                        .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(t => t).ToList();
                    return Http.Ok(tags);
                }
            });

            app.MapGet("/api/Mobile/Layer/AllowedMessages", (HttpContext c) =>
            {
                lock (s)
                {
                    if (Http.User(s, c) == null) return Http.NotLoggedIn();
                    var q = Http.Query(c, "appType");
                    var type = Enum.TryParse<FilteringLayerType>(q, true, out var t) ? t : FilteringLayerType.AllLayers;
                    return Http.Ok(s.Layers.Where(l => l.Published && l.AllowMessages && OfFlavour(l, type))
                        .Select(l => new AllowedMessageLayer { Id = Guid.Parse(l.Id), Name = l.Name, CompanyName = l.CompanyName }).ToList());
                }
            });

            app.MapGet("/api/Mobile/PoiAvailability", (HttpContext c) =>
            {
                lock (s)
                {
                    var layer = s.FindLayer(Http.Query(c, "layerId"));
                    var list = layer?.Pois.Where(p => p.PoiAvailability != null).Select(p => State.Copy(p.PoiAvailability)).ToList()
                               ?? new List<PoiAvailability>();
                    return Http.Ok(list);
                }
            });

            app.MapGet("/api/Mobile/layer/Profile/{profileId}", (HttpContext c, string profileId) =>
            {
                lock (s)
                {
                    var layers = s.Layers.Where(l => l.Published && string.Equals(l.UserId, profileId, StringComparison.OrdinalIgnoreCase))
                        .Select(l => State.Output(l, false, Http.Language(c))).ToList();
                    return Http.Json(layers);
                }
            });

            app.MapPost("/api/Mobile/Report", async (HttpContext c) =>
            {
                var report = await Http.Body<ReportDto>(c);
                lock (s)
                {
                    if (report == null || report.TypeOfReport == TypeOfReport.none)
                        return Http.Error(400, "Report not sent", "Choose what kind of problem you are reporting.");
                    var layer = s.FindLayer(report.LayerId);
                    report.TimeSend = DateTime.UtcNow;
                    report.LayerName ??= layer?.Name;
                    report.LayerOwner = layer?.CompanyName ?? layer?.UserName;
                    s.Reports.Add(report);
                    Console.WriteLine($"LayersApi: report {report.TypeOfReport} on '{report.LayerName}' / '{report.TemplateTitle}' from {report.Email ?? "anonymous"}");
                    return Http.Ok(report, "Thank you", "Your report has been sent to the moderators.");
                }
            });
        }

        /// <summary>The app's flavour (FILTERTYPE): AllLayers shows every layer.</summary>
        static bool OfFlavour(Layer l, FilteringLayerType type) =>
            type == FilteringLayerType.AllLayers || l.FilteringLayerType == FilteringLayerType.AllLayers || l.FilteringLayerType == type;

        static bool IsRoute(Layer l) => !string.IsNullOrEmpty(l.RouteJsonUrl) || !string.IsNullOrEmpty(l.EncodedRouteData) || l.RouteLengthMeters > 0;

        static bool IsEvent(Layer l) => l.EndDate.HasValue;

        static bool IsEducation(Layer l) => string.Equals(l.Category, "Education", StringComparison.OrdinalIgnoreCase);

        /// <summary>Distance in km from <paramref name="where"/> to the layer's closest POI.</summary>
        static double ClosestKm(Layer l, Position where)
        {
            if (where == null) return 0;
            var pois = l.Pois.Where(p => p.Position != null).ToList();
            return pois.Count == 0 ? double.MaxValue
                : pois.Min(p => State.Distance(where.Latitude, where.Longitude, p.Position.Latitude, p.Position.Longitude)) / 1000;
        }

        static Layer WithDistance(Layer l, Position where)
        {
            l.DistanceToClosestPoi = Math.Round(ClosestKm(l, where), 3);
            return l;
        }

        public static PagedLayers Search(State s, LayerSearchModel m, string language)
        {
            IEnumerable<Layer> layers = s.Layers.Where(l => l.Published && !l.IsHidden && l.ImportanceOrder != ImportanceOrder.NotVisibleInApp
                                                            && OfFlavour(l, m.FilteringLayerType));
            if (!m.ShowEducationLayers) layers = layers.Where(l => !IsEducation(l));

            if (!string.IsNullOrWhiteSpace(m.SearchDescription))
            {
                var text = m.SearchDescription.Trim();
                bool Has(string v) => v?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                layers = layers.Where(l => Has(l.Name) || Has(l.Description) || Has(l.ShortDescription) || Has(l.CompanyName) || Has(l.Category)
                                           || (l.Tags?.Any(Has) ?? false) || (l.Keywords?.Any(Has) ?? false)
                                           || (l.LayerTranslates?.Any(t => Has(t.Title) || Has(t.Description)) ?? false)
                                           || l.Pois.Any(p => Has(p.Title) || Has(p.Description)));
            }

            if (m.Categories?.Count > 0)
                layers = layers.Where(l => m.Categories.Contains(l.LayerCategory) || l.Pois.Any(p => m.Categories.Contains(p.PoiCategory)));

            var types = m.LayerTypes;
            if (types != null && (types.Route || types.Game || types.Event))
                layers = layers.Where(l => (types.Route && IsRoute(l)) || (types.Game && (l.IsGame || l.IsArGame)) || (types.Event && IsEvent(l)));

            if (m.When.HasValue)
            {
                var day = m.When.Value.Date;
                layers = layers.Where(l => (l.StartDate == null || l.StartDate.Value.Date <= day) && (l.EndDate == null || l.EndDate.Value.Date >= day));
            }

            // Route lengths are in km; 99999 is the open end of the filter's slider.
            double minKm = m.MinimumRouteLength ?? 0, maxKm = m.MaximumRouteLength ?? double.MaxValue;
            if (minKm >= 99999) minKm = 50;
            if (maxKm >= 99999) maxKm = double.MaxValue;
            if (minKm > 0 || maxKm < double.MaxValue)
                layers = layers.Where(l => !IsRoute(l) || (l.RouteLengthMeters / 1000.0 >= minKm && l.RouteLengthMeters / 1000.0 <= maxKm));

            if (m.Tags?.Count > 0)
                layers = layers.Where(l => l.Tags?.Any(t => m.Tags.Contains(t, StringComparer.OrdinalIgnoreCase)) ?? false);

            var found = layers.Select(l => (layer: l, km: ClosestKm(l, m.Where))).ToList();
            // The filter's slider ends at 51 for "unlimited" (FilterViewModel: above 50 is no limit).
            if (m.Where != null && m.Range > 0 && m.Range <= 50)
                found = found.Where(x => x.km <= m.Range).ToList();

            found = string.Equals(m.Sort?.Trim(), "StartDate desc", StringComparison.OrdinalIgnoreCase)
                ? found.OrderByDescending(x => x.layer.StartDate ?? x.layer.Created).ToList()
                : found.OrderBy(x => x.layer.ImportanceOrder == ImportanceOrder.Normal ? 99 : (int)x.layer.ImportanceOrder)
                    .ThenBy(x => x.km).ThenBy(x => x.layer.Name).ToList();

            var page = Math.Max(1, m.Page);
            var loaded = new HashSet<string>(m.LayerFilter ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            var pageLayers = found.Skip((page - 1) * PageSize).Take(PageSize)
                .Where(x => !loaded.Contains(x.layer.Id))
                .Select(x => WithDistance(State.Output(x.layer, false, language), m.Where)).ToList();

            return new PagedLayers
            {
                CurrentPage = page, PageSize = PageSize, RowCount = found.Count,
                PageCount = (found.Count + PageSize - 1) / PageSize, Layers = pageLayers
            };
        }

        static readonly List<CultureInfo> Cultures = new[] { "", "en-US", "en-GB", "nl-NL", "de-DE", "fr-FR" }
            .Select(name => { try { return new CultureInfo(name); } catch (CultureNotFoundException) { return null; } })
            .Where(ci => ci != null).Append(CultureInfo.CurrentCulture).ToList();

        /// <summary>
        /// The app sends LastUpdated as DateTime.ToString() in the device's culture; the layer counts
        /// as changed unless some reading of it is at or after the stored update (to the second).
        /// </summary>
        static bool ChangedSince(DateTime updated, string lastUpdated)
        {
            var stored = new DateTime(updated.Ticks - updated.Ticks % TimeSpan.TicksPerSecond);
            foreach (var culture in Cultures)
                if (DateTime.TryParse(lastUpdated, culture, DateTimeStyles.None, out var seen) && seen.Ticks >= stored.Ticks)
                    return false;
            return true;
        }
    }
}
