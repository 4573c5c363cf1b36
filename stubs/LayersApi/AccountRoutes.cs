// Stand-in for the app's "Layers" web service (not to be had here): the account routes — login,
// register, account, public profile, forgot/change password, profile picture, name, and the POIs
// a business account manages with their availability (409 with the current state when stale).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using LayersDTO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace LayersApi
{
    public static class AccountRoutes
    {
        public static void Map(WebApplication app, State s)
        {
            app.MapPost("/api/mobile/account/login", async (HttpContext c) =>
            {
                var login = await Http.Body<UserLogin>(c);
                lock (s)
                {
                    var account = s.AccountByEmail(login?.Email);
                    if (account == null || !State.CheckPassword(account, login.Password))
                        return Http.Error(400, "Login failed", "The email address or password is incorrect.");
                    account.DeviceId = login.DeviceId;
                    return Http.Ok(new AuthMobile { AuthenticationToken = s.NewToken(account), UserId = account.Id, StatusCode = 200 });
                }
            });

            app.MapPost("/api/mobile/account/register", async (HttpContext c) =>
            {
                var body = await Http.Body<MobileAccount>(c);
                lock (s)
                {
                    if (string.IsNullOrWhiteSpace(body?.Email) || string.IsNullOrEmpty(body.Password) || string.IsNullOrWhiteSpace(body.Name))
                        return Http.Error(400, "Registration failed", "Email, password and name are required.");
                    if (!Regex.IsMatch(body.Email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                        return Http.Error(400, "Registration failed", $"'{body.Email}' is not a valid email address.");
                    if (body.Name.Length > 100)
                        return Http.Error(400, "Registration failed", "The name can be at most 100 characters.");
                    if (s.AccountByEmail(body.Email) != null)
                        return Http.Error(409, "Registration failed", $"An account with the email address {body.Email.Trim()} already exists.");
                    var account = new Account
                    {
                        Id = Guid.NewGuid().ToString(), Email = body.Email.Trim(), Name = body.Name.Trim(),
                        DateOfBirth = body.DateOfBirth, AcceptedTermsVersion = body.AcceptedTermsVersion, DeviceId = body.DeviceId
                    };
                    State.SetPassword(account, body.Password);
                    s.Accounts.Add(account);
                    return Http.Ok(new AuthMobile { AuthenticationToken = s.NewToken(account), UserId = account.Id, StatusCode = 200 });
                }
            });

            app.MapGet("/api/mobile/account", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var account = new MobileAccount
                    {
                        Email = me.Email, UserId = me.Id, Name = me.Name, DateOfBirth = me.DateOfBirth,
                        AcceptedTermsVersion = me.AcceptedTermsVersion, DeviceId = me.DeviceId,
                        ProfileDescription = me.Profile?.Description, ProfileWebsiteUrl = me.Profile?.WebsiteUrl
                    };
                    // The DTO's getter adds a time suffix on every read; the app adds its own, so
                    // the stored URL goes out as it is.
                    var json = JObject.FromObject(new ResponseMessage<MobileAccount>(account));
                    json["Result"]["ProfilePictureUrl"] = me.ProfilePictureUrl;
                    return Http.Json(json);
                }
            });

            app.MapGet("/api/Mobile/Account/OwnedPois", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    return Http.Ok(me.OwnedPoiIds.Select(s.FindPoi).Where(p => p != null).Select(OwnedPoi).ToList());
                }
            });

            app.MapPost("/api/Mobile/Account/OwnedPois/ChangeAvailability", async (HttpContext c) =>
            {
                var change = await Http.Body<NewPoiStateModel>(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var id = change?.NewState?.Id ?? change?.OldState?.Id;
                    var poi = s.FindPoi(id);
                    if (poi == null) return Http.Error(404, "Unknown location", "This location does not exist.");
                    if (!me.OwnedPoiIds.Contains(poi.Id, StringComparer.OrdinalIgnoreCase))
                        return Http.Error(403, "Not allowed", "You do not manage this location.");
                    var now = poi.PoiAvailability;
                    var old = change.OldState?.PoiAvailability;
                    if (old == null || old.AvailableSeats != now.AvailableSeats || old.Capacity != now.Capacity || old.Traffic != now.Traffic)
                        return Http.Json(new ResponseMessage<Poi>(OwnedPoi(poi), "Changed elsewhere",
                            "This location was changed in the meantime; the current state is shown.", CustomStatusCode.Failed), 409);
                    var next = change.NewState?.PoiAvailability;
                    if (next == null || next.Capacity < 0 || next.AvailableSeats < 0 || next.AvailableSeats > next.Capacity)
                        return Http.Error(400, "Invalid availability", "Available seats must lie between 0 and the capacity.");
                    now.AvailableSeats = next.AvailableSeats;
                    now.Capacity = next.Capacity;
                    now.Traffic = next.Traffic;
                    return Http.Ok(OwnedPoi(poi));
                }
            });

            app.MapGet("/api/Mobile/Account/{userId}", (string userId) =>
            {
                lock (s)
                {
                    var account = s.Accounts.FirstOrDefault(a => string.Equals(a.Id, userId, StringComparison.OrdinalIgnoreCase));
                    if (account == null) return Http.Error(404, "Unknown account", "This account does not exist.");
                    return Http.Json(account.Profile ?? new ProfileDataDto { UserId = account.Id, Name = account.Name, Avatar = account.ProfilePictureUrl });
                }
            });

            app.MapPost("/api/mobile/account/forgotpassword", async (HttpContext c) =>
            {
                var body = await Http.Body<ForgotPasswordModel>(c);
                lock (s)
                {
                    if (string.IsNullOrWhiteSpace(body?.Email))
                        return Http.Error(400, "Email required", "Enter the email address of your account.");
                    var account = s.AccountByEmail(body.Email);
                    if (account != null)
                        Console.WriteLine($"LayersApi: password reset mail for {account.Email} (app {body.AppType})");
                    var message = $"If an account exists for {body.Email.Trim()}, an email with a link to choose a new password is on its way.";
                    return Http.Ok(message, "Check your email", message);
                }
            });

            app.MapPost("/api/mobile/account/changepassword", async (HttpContext c) =>
            {
                var body = await Http.Body<ChangePassword>(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    if (!State.CheckPassword(me, body?.CurrentPassword))
                        return Http.Error(400, "Password not changed", "The current password is incorrect.");
                    if (string.IsNullOrEmpty(body.Password) || body.Password != body.ConfirmPassword)
                        return Http.Error(400, "Password not changed", "The new password and its confirmation differ.");
                    State.SetPassword(me, body.Password);
                    return Http.Ok(new AuthMobile { UserId = me.Id, StatusCode = 200 }, "Password changed", "Your password has been changed.");
                }
            });

            app.MapPost("/api/Mobile/FileUpload/UploadProfilePicture", async (HttpContext c) =>
            {
                var upload = await FileRoutes.ReadUpload(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    if (upload?.Content == null || upload.Content.Length == 0)
                        return Http.Error(400, "No picture", "The upload holds no picture.");
                    me.ProfilePictureUrl = s.SaveUpload(upload.Content, "profile-" + me.Id + ".png");
                    return Http.Ok(me.ProfilePictureUrl);
                }
            });

            app.MapPost("/api/Mobile/Account/UpdateName", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var name = Http.Query(c, "name")?.Trim();
                    if (string.IsNullOrEmpty(name) || name.Length > 100)
                        return Http.Error(400, "Invalid name", "The name must be 1 to 100 characters.");
                    me.Name = name;
                    return Http.Ok(name);
                }
            });
        }

        static Poi OwnedPoi(Poi poi) => new Poi
        {
            Id = poi.Id, Name = poi.Name ?? poi.Title, Title = poi.Title, LayerId = poi.LayerId, Position = poi.Position,
            PoiAvailability = State.Copy(poi.PoiAvailability)
        };
    }
}
