// Stand-in for the app's "Layers" web service (not to be had here): the game routes — quiz answers
// (scored here from the question templates, stored once per user, game and question), AR objects,
// the AR inventory, coin balances and coin templates credited once, and discounts (402/410/412).
using System;
using System.Collections.Generic;
using System.Linq;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace LayersApi
{
    public static class GameRoutes
    {
        /// <summary>One answer of a question record (the app's AnswerBindableObject as JSON).</summary>
        class AnswerOption
        {
            public Guid Id { get; set; }
            public string Text { get; set; }
            public Guid QuestionId { get; set; }
        }

        public static void Map(WebApplication app, State s)
        {
            app.MapPost("/api/mobile/layer/Answers", async (HttpContext c) =>
            {
                var answers = await Http.Body<List<SelectedAnswer>>(c) ?? new List<SelectedAnswer>();
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    int stored = 0;
                    foreach (var a in answers.Where(a => !string.IsNullOrEmpty(a?.QuestionId)))
                    {
                        if (s.Answers.Any(x => x.PlayerId == me.Id && string.Equals(x.GameId, a.GameId, StringComparison.OrdinalIgnoreCase)
                                               && string.Equals(x.QuestionId, a.QuestionId, StringComparison.OrdinalIgnoreCase)))
                            continue;
                        var (correct, max, question) = Score(s, a);
                        s.Answers.Add(new SelectedAnswer
                        {
                            Id = Guid.NewGuid().ToString(), PlayerId = me.Id, GameId = a.GameId, QuestionId = a.QuestionId,
                            AnswerId = a.AnswerId, AnswerText = a.AnswerText, Url = a.Url, Created = DateTime.UtcNow,
                            Correct = correct, MaxPoints = max, Points = correct ? max : 0, QuestionText = question
                        });
                        stored++;
                    }
                    return Http.Ok($"{stored} of {answers.Count} answers stored");
                }
            });

            app.MapPost("/api/mobile/layer/SelectedAnswers", async (HttpContext c) =>
            {
                var ids = await Http.Body<List<string>>(c) ?? new List<string>();
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    return Http.Json(s.Answers.Where(a => a.PlayerId == me.Id && ids.Contains(a.QuestionId, StringComparer.OrdinalIgnoreCase)).ToList());
                }
            });

            app.MapGet("/api/Mobile/AR/{id}", (string id) =>
            {
                lock (s)
                {
                    var ar = Guid.TryParse(id, out var g) ? s.ArObjects.FirstOrDefault(a => a.Id == g) : null;
                    if (ar == null) return Http.Error(404, "AR object not found", "This AR object does not exist.");
                    return Http.Ok(ar);
                }
            });

            app.MapPost("/api/Mobile/Inventory/Post", async (HttpContext c) =>
            {
                var items = await Http.Body<List<InventoryItem>>(c) ?? new List<InventoryItem>();
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var layerId = Http.Query(c, "layerId");
                    foreach (var item in items.Where(i => i != null))
                    {
                        if (item.Id != Guid.Empty && s.Inventory.Any(i => i.UserId == me.Id && i.Id == item.Id)) continue;
                        if (item.Quantity > 0 && s.Inventory.Any(i => i.UserId == me.Id && i.Quantity > 0 && i.TemplateId == item.TemplateId && i.ArItemId == item.ArItemId)) continue;
                        var ar = s.ArObjects.FirstOrDefault(a => a.Id == item.ArItemId);
                        item.Id = item.Id == Guid.Empty ? Guid.NewGuid() : item.Id;
                        item.UserId = me.Id;
                        item.LayerId = layerId ?? item.LayerId;
                        item.Name ??= ar?.Name;
                        item.ImageUrl ??= ar?.ImageUrl;
                        item.OfflineImageUrl = null;
                        item.Created = item.Created == default ? DateTime.UtcNow : item.Created;
                        item.Updated = DateTime.UtcNow;
                        s.Inventory.Add(item);
                    }
                    return Http.Ok(s.Inventory.Where(i => i.UserId == me.Id && string.Equals(i.LayerId, layerId, StringComparison.OrdinalIgnoreCase)).ToList());
                }
            });

            app.MapGet("/api/Mobile/Inventory/Get", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    return Http.Ok(s.Inventory.Where(i => i.UserId == me.Id).ToList());
                }
            });

            app.MapGet("/api/Mobile/Transaction/Coins", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    return Http.Json(Coins(s, me.Id, Http.Query(c, "layerId")));
                }
            });

            app.MapPost("/api/Mobile/Transaction/CollectCoinTemplates", async (HttpContext c) =>
            {
                var collect = await Http.Body<CollectCoin>(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    if (collect?.LayerId == null) return Http.Error(400, "No layer", "The collection names no layer.");
                    var layer = s.FindLayer(collect.LayerId);
                    var key = me.Id + "|" + collect.LayerId.ToLowerInvariant();
                    if (!s.CoinTemplates.TryGetValue(key, out var credited)) s.CoinTemplates[key] = credited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var id in collect.TemplateIds ?? new List<string>())
                        if (layer?.Pois.SelectMany(p => p.Templates).Any(t => string.Equals(t.Id, id, StringComparison.OrdinalIgnoreCase) && State.Record(t, TemplateField.COINS) != null) == true)
                            credited.Add(id);
                    return Http.Json(Coins(s, me.Id, collect.LayerId));
                }
            });

            app.MapGet("/api/Mobile/Discount/{discountId}", (HttpContext c, string discountId) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var d = FindDiscount(s, discountId);
                    if (d == null) return Http.Error(410, "Discount not found", "This discount does not exist (anymore).");
                    var missing = Missing(s, me, d.Discount);
                    if (missing != null) return Http.Error(402, "Not enough collected", missing);
                    return Http.Ok(State.Copy(d.Discount));
                }
            });

            app.MapPost("/api/Mobile/Discount/Exchange", (HttpContext c) =>
            {
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    var d = FindDiscount(s, Http.Query(c, "discountId"));
                    if (d == null) return Http.Error(410, "Discount not found", "This discount does not exist (anymore).");
                    if (d.UsedBy.Contains(me.Id)) return Http.Error(412, "Already used", "You have already used this discount.");
                    var missing = Missing(s, me, d.Discount);
                    if (missing != null) return Http.Error(402, "Not enough collected", missing);

                    var dto = d.Discount;
                    var key = me.Id + "|" + dto.LayerId.ToLowerInvariant();
                    s.CoinsSpent[key] = s.CoinsSpent.GetValueOrDefault(key) + dto.Coins;
                    if (dto.ArObjectIdNeeded.HasValue && dto.ArObjectQuantity > 0)
                    {
                        var pickup = s.FindLayer(dto.LayerId)?.Pois.SelectMany(p => p.Templates)
                            .FirstOrDefault(t => t.TemplateId == TemplateId.ArPickupItem && State.Record(t, TemplateField.ArObjectId) == dto.ArObjectIdNeeded.ToString());
                        s.Inventory.Add(new InventoryItem
                        {
                            Id = Guid.NewGuid(), UserId = me.Id, LayerId = dto.LayerId, ArItemId = dto.ArObjectIdNeeded.Value,
                            TemplateId = pickup != null ? Guid.Parse(pickup.Id) : null, Quantity = -dto.ArObjectQuantity,
                            Name = dto.ArObjectNeeded?.Name, ImageUrl = dto.ArObjectNeeded?.ImageUrl, Created = DateTime.UtcNow, Updated = DateTime.UtcNow
                        });
                    }
                    d.UsedBy.Add(me.Id);
                    return Http.Ok(State.Copy(dto), "Discount exchanged", $"{dto.DiscountName} at {dto.BusinessName} is yours.");
                }
            });
        }

        static int Coins(State s, string userId, string layerId)
        {
            var key = userId + "|" + (layerId ?? "").ToLowerInvariant();
            var layer = s.FindLayer(layerId);
            if (layer == null || !s.CoinTemplates.TryGetValue(key, out var credited)) return -s.CoinsSpent.GetValueOrDefault(key);
            var earned = layer.Pois.SelectMany(p => p.Templates).Where(t => credited.Contains(t.Id))
                .Sum(t => int.TryParse(State.Record(t, TemplateField.COINS), out var n) ? n : 0);
            return earned - s.CoinsSpent.GetValueOrDefault(key);
        }

        static DiscountRecord FindDiscount(State s, string id) =>
            Guid.TryParse(id, out var g) ? s.Discounts.FirstOrDefault(d => d.Discount.Id == g) : null;

        /// <summary>What the user still lacks for the discount, or null when the requirements are met.</summary>
        static string Missing(State s, Account me, DiscountDto d)
        {
            var coins = Coins(s, me.Id, d.LayerId);
            if (coins < d.Coins) return $"You need {d.Coins} coins for this discount and have {coins}.";
            if (d.ArObjectIdNeeded.HasValue && d.ArObjectQuantity > 0)
            {
                var held = s.Inventory.Where(i => i.UserId == me.Id && i.ArItemId == d.ArObjectIdNeeded.Value
                                                  && string.Equals(i.LayerId, d.LayerId, StringComparison.OrdinalIgnoreCase)).Sum(i => i.Quantity);
                if (held < d.ArObjectQuantity)
                    return $"You need {d.ArObjectQuantity} x {d.ArObjectNeeded?.Name ?? "item"} for this discount and have {held}.";
            }
            return null;
        }

        /// <summary>Correctness, maximum points and question text of an answer, read from the question template it answers.</summary>
        static (bool correct, int max, string question) Score(State s, SelectedAnswer a)
        {
            foreach (var t in s.AllTemplates)
            {
                int.TryParse(State.Record(t, TemplateField.Points), out var max);
                if (t.TemplateId == TemplateId.ImageAssignment)
                {
                    if (string.Equals(State.Record(t, TemplateField.Id), a.QuestionId, StringComparison.OrdinalIgnoreCase))
                        return (!string.IsNullOrEmpty(a.Url) || !string.IsNullOrEmpty(a.AnswerText), max, State.Record(t, TemplateField.Description) ?? State.Record(t, TemplateField.Name));
                    continue;
                }
                if (t.TemplateId != TemplateId.MultipleChoice && t.TemplateId != TemplateId.OpenQuestion) continue;
                var options = Options(State.Record(t, TemplateField.Answers));
                if (!options.Concat(Options(State.Record(t, TemplateField.QuestionText))).Any(o => string.Equals(o.QuestionId.ToString(), a.QuestionId, StringComparison.OrdinalIgnoreCase)))
                    continue;
                var text = State.Record(t, TemplateField.Text);
                if (t.TemplateId == TemplateId.MultipleChoice)
                    return (string.Equals(State.Record(t, TemplateField.CorrectAnswerId), a.AnswerId, StringComparison.OrdinalIgnoreCase), max, text);
                var expected = options.FirstOrDefault()?.Text?.Trim();
                return (expected != null && string.Equals(a.AnswerText?.Trim(), expected, StringComparison.OrdinalIgnoreCase), max, text);
            }
            return (false, 0, null);
        }

        static List<AnswerOption> Options(string json)
        {
            try { return string.IsNullOrEmpty(json) ? new List<AnswerOption>() : JsonConvert.DeserializeObject<List<AnswerOption>>(json) ?? new List<AnswerOption>(); }
            catch (JsonException) { return new List<AnswerOption>(); }
        }
    }
}
