// Stand-in for the app's "Layers" web service (not to be had here): the service's data, kept in
// memory and seeded at start from seed.json, with the accounts (PBKDF2 password hashes, bearer
// tokens) and the geometry helpers (haversine distance, Google polyline encoding) the routes use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LayersDTO;
using LayersDTO.Templating;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PersonalRoute = LayersDTO.PersonalRoute.Route;

namespace LayersApi
{
    public class Account
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public byte[] Salt { get; set; }
        public byte[] PasswordHash { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string AcceptedTermsVersion { get; set; }
        public string DeviceId { get; set; }
        public string ProfilePictureUrl { get; set; }
        public List<string> OwnedPoiIds { get; set; } = new List<string>();
        public ProfileDataDto Profile { get; set; }
    }

    public class PersonalPoiRecord
    {
        public string FromUserId { get; set; }
        public PersonalPoi Poi { get; set; }
        public BaseTemplate Template { get; set; }
        public HashSet<string> OpenedBy { get; set; } = new HashSet<string>();
    }

    public class SessionRecord
    {
        public Session Session { get; set; }
        public string PoiId { get; set; }
        public HashSet<string> Visitors { get; set; } = new HashSet<string>();
    }

    public class DiscountRecord
    {
        public DiscountDto Discount { get; set; }
        public HashSet<string> UsedBy { get; set; } = new HashSet<string>();
    }

    /// <summary>The shape of seed.json.</summary>
    public class Seed
    {
        public List<SeedUser> Users { get; set; } = new List<SeedUser>();
        public List<Layer> Layers { get; set; } = new List<Layer>();
        public Dictionary<string, string> Codes { get; set; } = new Dictionary<string, string>();
        public List<ArObject> ArObjects { get; set; } = new List<ArObject>();
        public List<DiscountDto> Discounts { get; set; } = new List<DiscountDto>();
        public List<RouteNodePoi> RouteNodes { get; set; } = new List<RouteNodePoi>();
        public List<PersonalPoiRecord> PersonalPois { get; set; } = new List<PersonalPoiRecord>();
    }

    public class SeedUser
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string ProfilePictureUrl { get; set; }
        public List<string> OwnedPoiIds { get; set; } = new List<string>();
        public ProfileDataDto Profile { get; set; }
    }

    public class State
    {
        public string BaseUrl { get; private set; }
        public string FilesDir { get; private set; }

        public List<Account> Accounts = new List<Account>();
        public Dictionary<string, string> Tokens = new Dictionary<string, string>();
        public List<Layer> Layers = new List<Layer>();
        public Dictionary<string, string> Codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<ArObject> ArObjects = new List<ArObject>();
        public List<DiscountRecord> Discounts = new List<DiscountRecord>();
        public List<RouteNodePoi> RouteNodes = new List<RouteNodePoi>();
        public List<PersonalPoiRecord> PersonalPois = new List<PersonalPoiRecord>();
        public List<SessionRecord> Sessions = new List<SessionRecord>();
        public List<PersonalRoute> PersonalRoutes = new List<PersonalRoute>();
        public List<SelectedAnswer> Answers = new List<SelectedAnswer>();
        public List<InventoryItem> Inventory = new List<InventoryItem>();
        /// <summary>Coin templates credited, per user and layer ("user|layer").</summary>
        public Dictionary<string, HashSet<string>> CoinTemplates = new Dictionary<string, HashSet<string>>();
        /// <summary>Coins spent on discounts, per user and layer ("user|layer").</summary>
        public Dictionary<string, int> CoinsSpent = new Dictionary<string, int>();
        public List<ReportDto> Reports = new List<ReportDto>();

        /// <summary>
        /// Reads the seed, writing "{base}" in any string as this server's own address. Record
        /// contents written in the seed as JSON objects or lists become the JSON text the app reads.
        /// </summary>
        public void Load(string seedPath, string baseUrl)
        {
            BaseUrl = baseUrl.TrimEnd('/');
            FilesDir = Path.Combine(Path.GetTempPath(), "LayersApi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(FilesDir);

            var root = JObject.Parse(File.ReadAllText(seedPath).Replace("{base}", BaseUrl));
            foreach (var content in root.SelectTokens("$..Records[*].Content").ToList())
                if (content.Type == JTokenType.Object || content.Type == JTokenType.Array)
                    content.Replace(content.ToString(Formatting.None));
            var seed = root.ToObject<Seed>();

            foreach (var u in seed.Users)
            {
                var account = new Account
                {
                    Id = u.Id, Email = u.Email, Name = u.Name, DateOfBirth = u.DateOfBirth,
                    AcceptedTermsVersion = "V3.0", ProfilePictureUrl = u.ProfilePictureUrl,
                    OwnedPoiIds = u.OwnedPoiIds ?? new List<string>(), Profile = u.Profile
                };
                SetPassword(account, u.Password);
                if (account.Profile != null) account.Profile.UserId = account.Id;
                Accounts.Add(account);
            }

            foreach (var layer in seed.Layers)
            {
                var pois = (layer.Pois ?? Enumerable.Empty<Poi>()).ToList();
                foreach (var poi in pois)
                {
                    poi.LayerId = layer.Id;
                    poi.Title ??= poi.Name;
                    poi.Name ??= poi.Title;
                    var templates = (poi.Templates ?? Enumerable.Empty<BaseTemplate>()).OrderBy(t => t.SortOrder).ToList();
                    foreach (var t in templates) t.PoiId = poi.Id;
                    poi.Templates = templates;
                    poi.TemplateCount = templates.Count;
                    if (poi.PoiAvailability != null) poi.PoiAvailability.PoiId = poi.Id;
                }
                layer.Pois = pois;
                layer.PoiCount = pois.Count;
                if (layer.Created == default) layer.Created = DateTime.UtcNow;
                if (layer.Updated == default) layer.Updated = layer.Created;
                var owner = Accounts.FirstOrDefault(a => a.Id == layer.UserId);
                if (owner?.Profile != null)
                {
                    layer.CompanyName ??= owner.Profile.Name;
                    layer.CompanyPicture ??= owner.Profile.Avatar;
                }
                if (!string.IsNullOrEmpty(layer.RouteJsonUrl) && layer.RouteLengthMeters == 0)
                    layer.RouteLengthMeters = (int)PathLength(RoutePoints(layer));
                Layers.Add(layer);
            }

            // An owned POI always has availability data.
            foreach (var poiId in Accounts.SelectMany(a => a.OwnedPoiIds))
            {
                var poi = FindPoi(poiId);
                if (poi != null && poi.PoiAvailability == null)
                    poi.PoiAvailability = new PoiAvailability { Id = Guid.NewGuid(), PoiId = poi.Id };
            }

            foreach (var code in seed.Codes) Codes[code.Key] = code.Value;
            ArObjects = seed.ArObjects;
            foreach (var d in seed.Discounts)
            {
                d.ArObjectNeeded = ArObjects.FirstOrDefault(a => a.Id == d.ArObjectIdNeeded);
                Discounts.Add(new DiscountRecord { Discount = d });
            }
            RouteNodes = seed.RouteNodes;
            foreach (var p in seed.PersonalPois)
            {
                p.Poi.Created = p.Poi.Created == default ? DateTime.UtcNow : p.Poi.Created;
                p.Poi.Position ??= new Position { Latitude = p.Poi.Latitude, Longitude = p.Poi.Longitude };
                p.Poi.Latitude = p.Poi.Position.Latitude;
                p.Poi.Longitude = p.Poi.Position.Longitude;
                if (p.FromUserId != null && Accounts.FirstOrDefault(a => a.Id == p.FromUserId) is Account from)
                {
                    p.Poi.UserFrom ??= from.Email;
                    p.Poi.UserNameFrom ??= from.Name;
                }
                if (p.Template != null) p.Template.PoiId = p.Poi.Id;
                PersonalPois.Add(p);
            }
        }

        // ---- accounts ----

        public static void SetPassword(Account account, string password)
        {
            account.Salt = RandomNumberGenerator.GetBytes(16);
            account.PasswordHash = Hash(password, account.Salt);
        }

        public static bool CheckPassword(Account account, string password) =>
            password != null && CryptographicOperations.FixedTimeEquals(Hash(password, account.Salt), account.PasswordHash);

        static byte[] Hash(string password, byte[] salt) =>
            Rfc2898DeriveBytes.Pbkdf2(password, salt, 100_000, HashAlgorithmName.SHA256, 32);

        public string NewToken(Account account)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
            Tokens[token] = account.Id;
            return token;
        }

        /// <summary>The account of an "Authorization: Bearer &lt;token&gt;" header value, or null.</summary>
        public Account AccountOfAuthorization(string header)
        {
            if (string.IsNullOrWhiteSpace(header)) return null;
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : header.Trim();
            return Tokens.TryGetValue(token, out var id) ? Accounts.FirstOrDefault(a => a.Id == id) : null;
        }

        public Account AccountByEmail(string email) =>
            Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>Keeps an uploaded file in the temp folder and answers its absolute URL under /files/.</summary>
        public string SaveUpload(byte[] bytes, string name)
        {
            var safe = string.Concat((Path.GetFileName(name ?? "") is var n && n.Length > 0 ? n : "upload.bin")
                .Select(ch => char.IsLetterOrDigit(ch) || ch == '.' || ch == '-' || ch == '_' ? ch : '_'));
            var file = Guid.NewGuid().ToString("N").Substring(0, 8) + "-" + safe;
            File.WriteAllBytes(Path.Combine(FilesDir, file), bytes);
            return BaseUrl + "/files/" + file;
        }

        // ---- lookups ----

        public Layer FindLayer(string id) => Layers.FirstOrDefault(l => string.Equals(l.Id, id, StringComparison.OrdinalIgnoreCase));

        public Poi FindPoi(string id) => Layers.SelectMany(l => l.Pois).FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<BaseTemplate> AllTemplates => Layers.SelectMany(l => l.Pois).SelectMany(p => p.Templates);

        public static string Record(BaseTemplate t, TemplateField field) => t.Records?.FirstOrDefault(r => r.Field == field)?.Content;

        /// <summary>The points a route layer follows: its route nodes, else its POIs in order.</summary>
        public static List<Position> RoutePoints(Layer layer)
        {
            if (layer.RouteNodePois?.Count > 1)
                return layer.RouteNodePois.Select(n => new Position { Latitude = n.Latitude, Longitude = n.Longitude }).ToList();
            return layer.Pois.Where(p => p.Position != null).OrderBy(p => p.SortOrder).Select(p => p.Position).ToList();
        }

        // ---- geometry ----

        /// <summary>Great-circle distance in metres.</summary>
        public static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            const double r = 6371000;
            double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * r * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        public static double PathLength(IList<Position> points)
        {
            double total = 0;
            for (int i = 1; i < points.Count; i++)
                total += Distance(points[i - 1].Latitude, points[i - 1].Longitude, points[i].Latitude, points[i].Longitude);
            return total;
        }

        /// <summary>Google's encoded polyline (precision 1e5).</summary>
        public static string EncodePolyline(IEnumerable<Position> points)
        {
            var sb = new System.Text.StringBuilder();
            long lastLat = 0, lastLon = 0;
            foreach (var p in points)
            {
                long lat = (long)Math.Round(p.Latitude * 1e5), lon = (long)Math.Round(p.Longitude * 1e5);
                EncodeValue(sb, lat - lastLat);
                EncodeValue(sb, lon - lastLon);
                lastLat = lat;
                lastLon = lon;
            }
            return sb.ToString();
        }

        static void EncodeValue(System.Text.StringBuilder sb, long value)
        {
            value = value < 0 ? ~(value << 1) : value << 1;
            while (value >= 0x20)
            {
                sb.Append((char)((0x20 | (value & 0x1f)) + 63));
                value >>= 5;
            }
            sb.Append((char)(value + 63));
        }

        // ---- copies for output ----

        /// <summary>A deep copy through JSON, so output can be trimmed or translated without touching the state.</summary>
        public static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        /// <summary>
        /// A copy of the layer for output: without templates (TemplateCount kept) unless asked, and,
        /// unless <paramref name="translateAll"/>, with the texts of the <paramref name="language"/>
        /// where the layer, its POIs or its templates have a translation for it.
        /// </summary>
        public static Layer Output(Layer layer, bool withTemplates, string language, bool translateAll = false)
        {
            var copy = Copy(layer);
            foreach (var poi in copy.Pois)
            {
                if (!withTemplates) poi.Templates = null;
                if (!translateAll) Translate(poi, language);
            }
            if (!translateAll) Translate(copy, language);
            return copy;
        }

        public static void Translate(Layer layer, string language)
        {
            var tr = Match(layer.LayerTranslates, t => t.LangCode, language, layer.DefaultLanguageCode);
            if (tr == null) return;
            layer.Name = tr.Title ?? layer.Name;
            layer.Description = tr.Description ?? layer.Description;
            layer.ShortDescription = tr.ShortDescription ?? layer.ShortDescription;
            layer.IsTranslated = true;
        }

        public static void Translate(Poi poi, string language)
        {
            var tr = Match(poi.PoiTranslates, t => t.LangCode, language, null);
            if (tr != null)
            {
                poi.Title = tr.Title ?? poi.Title;
                poi.Name = poi.Title;
                poi.Description = tr.Description ?? poi.Description;
                poi.IsTranslated = true;
            }
            foreach (var t in poi.Templates ?? Enumerable.Empty<BaseTemplate>()) Translate(t, language);
        }

        public static void Translate(BaseTemplate template, string language)
        {
            var tr = Match(template.TemplateTranslates, t => t.LangCode, language, null);
            if (tr?.TranslateRecords == null) return;
            foreach (var rec in tr.TranslateRecords)
            {
                var target = template.Records?.FirstOrDefault(r => r.Field == rec.Field);
                if (target != null) target.Content = rec.Content;
            }
            template.IsTranslated = true;
        }

        static T Match<T>(IEnumerable<T> translations, Func<T, string> code, string language, string defaultLanguage) where T : class
        {
            if (translations == null || string.IsNullOrEmpty(language)) return null;
            if (string.Equals(language, defaultLanguage, StringComparison.OrdinalIgnoreCase)) return null;
            return translations.FirstOrDefault(t => code(t)?.StartsWith(language, StringComparison.OrdinalIgnoreCase) == true);
        }

        /// <summary>The two-letter language of an Accept-Language header, or null.</summary>
        public static string Language(string acceptLanguage)
        {
            var first = acceptLanguage?.Split(',')[0].Split(';')[0].Trim();
            return string.IsNullOrEmpty(first) || first == "*" ? null : first.Split('-')[0].ToLowerInvariant();
        }

        public static bool TryParseDouble(string s, out double value) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
            double.TryParse(s?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
