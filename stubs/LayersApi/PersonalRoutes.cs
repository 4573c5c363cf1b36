// Stand-in for the app's "Layers" web service (not to be had here): the personal routes —
// location-bound messages between users (personal POIs), visitor sessions of a business POI with
// their QR image, and personal routes over the seeded junction nodes (directions along straight
// legs, saved routes, POIs near a route).
using System;
using System.Collections.Generic;
using System.Linq;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using PersonalRoute = LayersDTO.PersonalRoute.Route;
using RouteSegment = LayersDTO.PersonalRoute.Segment;
using RouteStep = LayersDTO.PersonalRoute.Step;

namespace LayersApi
{
    public static class PersonalRoutes
    {
        public static readonly TimeSpan SessionLifetime = TimeSpan.FromHours(2);

        public static void Map(WebApplication app, State s)
        {
            // ---- personal POIs ----

            app.MapPost("/api/Mobile/CreatePersonalPoi", async (HttpContext c) =>
            {
                var template = await Http.Body<MediaTemplate>(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var p = template?.PersonalPoi;
                    if (p == null || string.IsNullOrWhiteSpace(p.Title))
                        return Http.Error(400, "Message not sent", "A message needs a title.");
                    var position = p.Position ?? (p.Latitude != 0 || p.Longitude != 0 ? new Position { Latitude = p.Latitude, Longitude = p.Longitude } : null);
                    if (position == null) return Http.Error(400, "Message not sent", "Pick the spot where the message can be opened.");
                    var now = DateTime.UtcNow;
                    var poi = new PersonalPoi
                    {
                        Id = Guid.NewGuid().ToString(), Title = p.Title, Name = p.Title, Description = p.Description,
                        Position = position, Latitude = position.Latitude, Longitude = position.Longitude,
                        Radius = p.Radius, HasRadius = p.Radius > 0, LayerIdTo = p.LayerIdTo, Published = true,
                        DateFrom = p.DateFrom == default ? now : p.DateFrom, StartDate = p.DateFrom == default ? now : p.DateFrom,
                        Created = now, UserFrom = me.Email, UserNameFrom = me.Name, TemplateCount = 1
                    };
                    var records = template.Records ?? new List<TemplateRecord>();
                    if (records.All(r => r.Field != TemplateField.SenderName)) records.Add(new TemplateRecord { Field = TemplateField.SenderName, Content = me.Name });
                    if (records.All(r => r.Field != TemplateField.SenderProfileImage) && me.ProfilePictureUrl != null)
                        records.Add(new TemplateRecord { Field = TemplateField.SenderProfileImage, Content = me.ProfilePictureUrl });
                    var page = new BaseTemplate
                    {
                        Id = Guid.NewGuid().ToString(), TemplateId = TemplateId.Media, PoiId = poi.Id, PersonalPoiId = Guid.Parse(poi.Id),
                        Records = records, SenderName = me.Name, ProfileUrl = me.ProfilePictureUrl, SortOrder = 1
                    };
                    var record = new PersonalPoiRecord { FromUserId = me.Id, Poi = poi, Template = page };
                    s.PersonalPois.Add(record);
                    return Http.Ok(View(record, me, true));
                }
            });

            app.MapGet("/api/Mobile/PersonalPoi", (HttpContext c) => Messages(s, c, received: true));
            app.MapGet("/api/Mobile/PersonalPoi/PersonalPoiComposed", (HttpContext c) => Messages(s, c, received: false));

            app.MapPut("/api/Mobile/PersonalPoi/OpenPoi", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var record = FindMessage(s, Http.Query(c, "id"));
                    if (record == null) return Http.Error(404, "Message not found", "This message does not exist (anymore).");
                    if (record.FromUserId != me.Id) record.OpenedBy.Add(me.Id);
                    return Http.Ok(View(record, me, record.FromUserId == me.Id));
                }
            });

            app.MapGet("/api/Mobile/Template/Personal", (HttpContext c) =>
            {
                lock (s)
                {
                    var record = FindMessage(s, Http.Query(c, "id"));
                    if (record?.Template == null) return Http.Error(404, "Message not found", "This message does not exist (anymore).");
                    return Http.Ok<IEnumerable<BaseTemplate>>(new List<BaseTemplate> { State.Copy(record.Template) });
                }
            });

            // ---- visitor sessions ----

            app.MapPost("/api/Mobile/PoiAvailabilitySession/StartSession", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var poi = s.FindPoi(Http.Query(c, "poiId"));
                    if (poi == null) return Http.Error(404, "Unknown location", "This location does not exist.");
                    if (!me.OwnedPoiIds.Contains(poi.Id, StringComparer.OrdinalIgnoreCase))
                        return Http.Error(403, "Not allowed", "You do not manage this location.");
                    var session = new Session { Id = Guid.NewGuid(), ExpireTime = DateTime.UtcNow.Add(SessionLifetime) };
                    var link = "https://share.example/share/mylocation/" + session.Id;
                    session.QRCodeUrl = s.SaveUpload(Media.QrPng(link), "qr-" + session.Id + ".png");
                    s.Sessions.Add(new SessionRecord { Session = session, PoiId = poi.Id });
                    return Http.Ok(session);
                }
            });

            app.MapPost("/api/Mobile/PoiAvailabilitySession/JoinSession", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var id = Http.Query(c, "sessionId");
                    var record = Guid.TryParse(id, out var g) ? s.Sessions.FirstOrDefault(x => x.Session.Id == g) : null;
                    if (record == null) return Http.Error(404, "Unknown check-in code", "This check-in code does not exist.");
                    if (record.Session.ExpireTime < DateTime.UtcNow) return Http.Error(410, "Check-in expired", "This check-in code has expired.");
                    if (record.Visitors.Contains(me.Id)) return Http.Ok(record.Session, "Already checked in", "You are already checked in here.");
                    var availability = s.FindPoi(record.PoiId)?.PoiAvailability;
                    if (availability == null || availability.AvailableSeats <= 0) return Http.Error(409, "Full", "There are no seats left here.");
                    availability.AvailableSeats--;
                    availability.Traffic = availability.AvailableSeats == 0 ? TrafficStatus.HighTraffic
                        : availability.AvailableSeats * 2 < availability.Capacity ? TrafficStatus.ModerateTraffic : TrafficStatus.NoTraffic;
                    record.Visitors.Add(me.Id);
                    return Http.Ok(record.Session, "Checked in", "You are checked in.");
                }
            });

            // ---- personal routes ----

            app.MapGet("/api/Route/GetNodes", (HttpContext c) =>
            {
                lock (s)
                {
                    if (!State.TryParseDouble(Http.Query(c, "latitude"), out var lat) || !State.TryParseDouble(Http.Query(c, "longitude"), out var lon))
                        return Http.Error(400, "No position", "latitude and longitude are required.");
                    var type = ParseRouteType(Http.Query(c, "routeType"));
                    var nodes = s.RouteNodes
                        .Where(n => type != RouteType.Bike && type != RouteType.MTBWalking || n.RouteType == type)
                        .Select(n => (n, d: State.Distance(lat, lon, n.Latitude, n.Longitude)))
                        .Where(x => x.d <= 10000).OrderBy(x => x.d).Take(100)
                        .Select(x => { var copy = State.Copy(x.n); copy.Distance = Math.Round(x.d); return copy; }).ToList();
                    return Http.Ok(nodes);
                }
            });

            app.MapPost("/api/Mobile/MobilePersonalRoutes/GetRouteDirections", async (HttpContext c) =>
            {
                var geometry = await Http.Body<GeometryServiceObject>(c);
                var points = geometry?.Coordinates?.Where(p => p?.Count >= 2).Select(p => new Position { Longitude = p[0], Latitude = p[1] }).ToList();
                if (points == null || points.Count < 2) return Http.Error(400, "No route", "A route needs at least two points.");
                var speed = Speed(ParseRouteType(Http.Query(c, "routeType")));
                var segments = new List<RouteSegment>();
                for (int i = 1; i < points.Count; i++)
                {
                    var d = State.Distance(points[i - 1].Latitude, points[i - 1].Longitude, points[i].Latitude, points[i].Longitude);
                    var step = new RouteStep { Distance = Math.Round(d, 1), Duration = Math.Round(d / speed, 1), Instruction = $"Go straight to point {i + 1}", Name = "-", WayPoints = new List<long> { i - 1, i } };
                    segments.Add(new RouteSegment { Distance = step.Distance, Duration = step.Duration, Steps = new List<RouteStep> { step } });
                }
                return Http.Ok(new LayersDTO.PersonalRoute.CoordinatesPersonalRoute
                {
                    GeometryEncoded = State.EncodePolyline(points), Segments = segments,
                    Distance = Math.Round(segments.Sum(x => x.Distance), 1), DurationInSeconds = Math.Round(segments.Sum(x => x.Duration), 1)
                });
            });

            app.MapPost("/api/Mobile/MobilePersonalRoutes/SaveRoute", async (HttpContext c) =>
            {
                var route = await Http.Body<PersonalRoute>(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    if (string.IsNullOrWhiteSpace(route?.Name)) return Http.Error(400, "Route not saved", "A route needs a name.");
                    if (string.IsNullOrEmpty(route.EncodedData) && (route.RouteNodePois?.Count ?? 0) < 2)
                        return Http.Error(400, "Route not saved", "A route needs at least two points.");
                    route.Id = Guid.NewGuid().ToString();
                    route.UserId = me.Id;
                    route.Created = route.Updated = DateTime.UtcNow;
                    if (route.RouteLengthMeters == 0 && route.RouteNodePois?.Count > 1)
                        route.RouteLengthMeters = (int)State.PathLength(route.RouteNodePois.Select(n => new Position { Latitude = n.Latitude, Longitude = n.Longitude }).ToList());
                    s.PersonalRoutes.Add(route);
                    return Http.Ok(route);
                }
            });

            app.MapGet("/api/Mobile/MobilePersonalRoutes/GetPersonalRoutes", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    return Http.Ok(s.PersonalRoutes.Where(r => r.UserId == me.Id).OrderByDescending(r => r.Created).ToList());
                }
            });

            app.MapDelete("/api/Mobile/MobilePersonalRoutes/DeleteRoute", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var route = s.PersonalRoutes.FirstOrDefault(r => string.Equals(r.Id, Http.Query(c, "routeId"), StringComparison.OrdinalIgnoreCase));
                    if (route == null) return Http.Error(404, "Route not found", "This route does not exist (anymore).");
                    if (route.UserId != me.Id) return Http.Error(403, "Not allowed", "This is not your route.");
                    s.PersonalRoutes.Remove(route);
                    return Http.Ok(route);
                }
            });

            app.MapPost("/api/Route/GetNearbyPois", async (HttpContext c) =>
            {
                var positions = await Http.Body<List<Position>>(c) ?? new List<Position>();
                lock (s)
                {
                    var pois = s.Layers.Where(l => l.Published && !l.IsGame && !l.IsArGame).SelectMany(l => l.Pois)
                        .Where(p => p.Position != null && positions.Any(x => x != null && State.Distance(x.Latitude, x.Longitude, p.Position.Latitude, p.Position.Longitude) <= 1000))
                        .Select(p => { var copy = State.Copy(p); State.Translate(copy, Http.Language(c)); return copy; }).ToList();
                    return Http.Ok(pois);
                }
            });
        }

        static IResult Messages(State s, HttpContext c, bool received)
        {
            lock (s)
            {
                var me = Http.User(s, c);
                if (me == null) return Http.NotLoggedIn();
                long.TryParse(Http.Query(c, "ticks"), out var ticks);
                var list = s.PersonalPois.Where(r => (received ? r.FromUserId != me.Id : r.FromUserId == me.Id) && r.Poi.Created.Ticks > ticks)
                    .OrderByDescending(r => r.Poi.Created).Select(r => View(r, me, !received)).ToList();
                return Http.Ok<IEnumerable<PersonalPoi>>(list);
            }
        }

        static PersonalPoiRecord FindMessage(State s, string id) =>
            s.PersonalPois.FirstOrDefault(r => string.Equals(r.Poi.Id, id, StringComparison.OrdinalIgnoreCase));

        /// <summary>The message as <paramref name="viewer"/> sees it: read by them, or, for the sender, by anyone.</summary>
        static PersonalPoi View(PersonalPoiRecord r, Account viewer, bool asSender)
        {
            var p = r.Poi;
            var opened = asSender ? r.OpenedBy.Count > 0 : r.OpenedBy.Contains(viewer.Id);
            return new PersonalPoi
            {
                Id = p.Id, Title = p.Title, Name = p.Title, Description = p.Description, Position = p.Position,
                Latitude = p.Latitude, Longitude = p.Longitude, Radius = p.Radius, HasRadius = p.Radius > 0, Published = true,
                LayerIdTo = p.LayerIdTo, DateFrom = p.DateFrom, StartDate = p.DateFrom, Created = p.Created,
                UserFrom = p.UserFrom, UserNameFrom = p.UserNameFrom, TemplateCount = r.Template != null ? 1 : 0,
                Opened = opened, PersonalPoiStatus = opened ? PersonalPoiStatus.Opened : PersonalPoiStatus.Pending
            };
        }

        static RouteType ParseRouteType(string value) =>
            Enum.TryParse<RouteType>(value, true, out var t) ? t : RouteType.Open;

        /// <summary>Travel speed in m/s for a route type.</summary>
        static double Speed(RouteType type) => type switch
        {
            RouteType.Bike => 15 / 3.6,
            RouteType.MTBWalking => 5 / 3.6,
            RouteType.Car => 50 / 3.6,
            RouteType.Electrical => 20 / 3.6,
            _ => 5 / 3.6
        };
    }
}
