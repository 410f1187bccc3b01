// Stand-in for the game's server: the routes of the API, the web panels, the placeholder art and the outside services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

int port = 5099;
string worldPath = Path.Combine(AppContext.BaseDirectory, "world.json");
for (int i = 0; i < args.Length; i++) {
    int p;
    if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
    else if (args[i] == "--world" && i + 1 < args.Length) worldPath = args[++i];
    else if (int.TryParse(args[i], out p)) port = p;
}

if (!File.Exists(worldPath)) worldPath = "world.json";
State S = new State(worldPath);
JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
byte[] blankPng = BlankPng();
byte[] placeholderBundle = Encoding.ASCII.GetBytes("UnityFS placeholder bundle of the stand-in server");
SemaphoreSlim gate = new SemaphoreSlim(1);

WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0], ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
WebApplication app = builder.Build();

// One request at a time; every answer closes its connection; the body is read once into a Body.
app.Use(async (HttpContext ctx, Func<Task> next) => {
    await gate.WaitAsync();
    try {
        ctx.Response.Headers["Connection"] = "close";
        S.BaseUrl = ctx.Request.Scheme + "://" + ctx.Request.Host;
        ctx.Items["body"] = await Body.Read(ctx.Request);
        await next();
    } finally {
        gate.Release();
    }
});

IResult Json(JsonNode n, int status = 200) {
    return Results.Text(n == null ? "null" : n.ToJsonString(jsonOptions), "application/json", Encoding.UTF8, status);
}
IResult Error(int status, string title, string content) {
    return Json(new JsonObject { ["title"] = title, ["content"] = content }, status);
}
Body B(HttpContext ctx) { return (Body)ctx.Items["body"]; }
User Me(HttpContext ctx) {
    string token = ctx.Request.Cookies["session"];
    return S.UserByToken(token) ?? S.UserByToken(ctx.Request.Query["authtoken"]);
}
void SetSession(HttpContext ctx, User u) { ctx.Response.Headers.Append("Set-Cookie", "session=" + u.Token + "; Path=/"); }
int Q(HttpContext ctx, string name, int fallback) {
    int v;
    return int.TryParse(ctx.Request.Query[name], out v) ? v : fallback;
}
// The own user when the path names it; null otherwise, answered with 403.
User Own(HttpContext ctx, int userid) {
    User me = Me(ctx);
    return me != null && me.Id == userid ? me : null;
}
JsonArray Arr(IEnumerable<JsonNode> items) { return new JsonArray(items.ToArray()); }
IResult Html(string title, string body) {
    return Results.Text("<!DOCTYPE html><html><head><title>" + title + "</title></head><body><h1>" + title + "</h1>" + body + "</body></html>", "text/html", Encoding.UTF8);
}

// --- The index ---
app.MapGet("/api", () => Json(new JsonObject { ["version"] = (string)S.World["version"], ["time"] = State.Iso(DateTime.UtcNow), ["urls"] = JsonNode.Parse(Urls.Index) }));

app.MapGet("/api/version-check", (HttpContext ctx) => {
    string group = ctx.Request.Query["group"];
    string version = ctx.Request.Query["version"];
    JsonNode g = S.World["versionCheck"][group ?? "public"] ?? S.World["versionCheck"]["public"];
    string type = Compare(version, (string)g["minimum"]) < 0 ? "Required" : Compare(version, (string)g["latest"]) < 0 ? "Optional" : "None";
    JsonObject j = new JsonObject { ["updateType"] = type, ["isDownloadable"] = false };
    if (type != "None") {
        j["updateMessage"] = (string)g["message"];
        j["updateURL"] = S.Abs((string)g["updateURL"]);
    }
    return Json(j);
});

// --- Reference tables ---
app.MapGet("/api/client-settings", () => Json(S.Clone("clientSettings")));
app.MapGet("/api/score/levels", () => Json(S.Clone("scoreLevels")));
app.MapGet("/api/score/actions", () => Json(S.Clone("scoreActions")));
app.MapGet("/api/fue", () => Json(S.Clone("fuedata")));
app.MapGet("/api/helper-messages", () => Json(S.Clone("helperMessages")));
app.MapGet("/api/invite-rewards", () => Json(S.Clone("inviteRewards")));
app.MapGet("/api/tutorial", () => Json(S.Clone("tutorialPages")));
app.MapGet("/api/side-messages", () => Json(S.Clone("sideMessages")));
app.MapGet("/api/ts/feed-filters", () => Json(S.Clone("timesSquareFeedFilters")));
app.MapGet("/api/whale/migration", () => Json(S.Clone("whaleMigration")));
app.MapGet("/api/status", () => Json(new JsonObject { ["status"] = "ok", ["time"] = State.Iso(DateTime.UtcNow) }));
app.MapGet("/api/whale/zone", () => {
    JsonNode w = S.World["whaleMigration"];
    long minutes = (long)(DateTime.UtcNow - DateTime.UnixEpoch).TotalMinutes;
    return Json(new JsonObject { ["current_zone"] = (int)(minutes / (int)w["time_in_zone"] % (int)w["number_of_zones"]) + 1 });
});
app.MapGet("/api/data/{filename}", (string filename) => {
    JsonNode data = S.World["dataFiles"][filename];
    if (data == null) return Error(404, "Not found", "No data file " + filename);
    JsonArray list = data.DeepClone().AsArray();
    foreach (JsonNode e in list) {
        e["avatar"] = S.Abs((string)e["avatar"]);
        e["createdAt"] = State.Iso(DateTime.UtcNow);
    }
    return Json(list);
});
app.MapGet("/api/celebrities", (HttpContext ctx) => {
    User me = Me(ctx);
    return Json(Arr(S.Users.Where(u => u.Famous).Select(u => (JsonNode)new JsonObject { ["userid"] = u.Id, ["nickname"] = u.Nickname,
        ["avatar"] = S.Abs(u.Avatar), ["countrycode"] = u.CountryCode, ["follow"] = me != null && me.Follows.Contains(u.Id) })));
});

// --- World ---
app.MapGet("/api/spheres", () => Json(Arr(S.World["spheres"].AsArray().Select(s => (JsonNode)S.SphereJson((JsonObject)s)))));
app.MapGet("/api/spheres/geolocated", (HttpContext ctx) => {
    User me = Me(ctx);
    return Json(new JsonObject { ["sphereid"] = me != null && me.SphereId > 0 ? me.SphereId : (int)S.World["startingSphere"] });
});
app.MapGet("/api/sets", (HttpContext ctx) => {
    User me = Me(ctx);
    JsonArray sets = new JsonArray();
    foreach (JsonNode s in S.World["sets"].AsArray()) {
        bool unlocked = me != null && me.Spheres.Contains((int)s["sphereid"]);
        sets.Add(new JsonObject { ["id"] = (int)s["id"], ["progress"] = new JsonObject { ["unlocked"] = unlocked ? 1 : 0 },
            ["metadata"] = new JsonObject { ["collecttype"] = (string)s["collecttype"] },
            ["content"] = Arr(s["content"].AsArray().Select(v => (JsonNode)new JsonObject { ["type"] = "variant", ["typeid"] = (int)v })) });
    }
    return Json(new JsonObject { ["sets"] = sets });
});
IResult Variants(IEnumerable<JsonObject> list) {
    return Json(new JsonObject { ["variants"] = Arr(list.Where(v => v != null).Select(v => (JsonNode)S.VariantJson(v))) });
}
app.MapGet("/api/variants", (HttpContext ctx) => {
    string ids = ctx.Request.Query["variantids"];
    List<int> list = new List<int>();
    foreach (string part in (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
        int id;
        if (int.TryParse(part, out id)) list.Add(id);
    }
    return Variants(list.Select(id => S.Variant(id)));
});
app.MapGet("/api/variants/limited", () => Variants(S.World["variants"].AsArray().Cast<JsonObject>().Where(v => v["limitededition"] != null && (bool)v["limitededition"])));
app.MapGet("/api/variants/{id:int}", (int id) => S.Variant(id) == null ? Error(404, "Not found", "No variant " + id) : Variants(new[] { S.Variant(id) }));
List<DateTime> SpawnsWithin(int id, int minutes) {
    if (!S.Spawns.ContainsKey(id)) S.Spawns[id] = new List<DateTime>();
    S.Spawns[id].RemoveAll(t => t < DateTime.UtcNow.AddMinutes(-minutes));
    return S.Spawns[id];
}
app.MapGet("/api/variants/{id:int}/spawns", (HttpContext ctx, int id) => Json(new JsonObject { ["variantid"] = id, ["count"] = SpawnsWithin(id, Q(ctx, "time", 120)).Count }));
app.MapPost("/api/variants/{id:int}/spawns", (HttpContext ctx, int id) => {
    List<DateTime> spawns = SpawnsWithin(id, Q(ctx, "time", 120));
    spawns.Add(DateTime.UtcNow);
    return Json(new JsonObject { ["variantid"] = id, ["count"] = spawns.Count });
});
app.MapGet("/api/roamers", (HttpContext ctx) => {
    User me = Me(ctx);
    int sphere = Q(ctx, "nativesphereid", 0);
    List<Owned> list = S.OwnedList.Where(o => (me == null || o.UserId != me.Id) && S.Variant(o.VariantId) != null && (int)S.Variant(o.VariantId)["sphereid"] == sphere).ToList();
    int offset = list.Count > 0 ? Q(ctx, "offset", 0) % list.Count : 0;
    return Json(Arr(list.Skip(offset).Concat(list.Take(offset)).Take(Q(ctx, "limit", 20)).Select(o => (JsonNode)new JsonObject {
        ["userownedvariantid"] = o.Id, ["itemvariantid"] = o.VariantId, ["userid"] = o.UserId, ["name"] = o.Name })));
});

// --- Users and sessions ---
app.MapGet("/api/users/current", (HttpContext ctx) => {
    User me = Me(ctx);
    return me == null ? Error(403, "Not logged in", "No session for this device.") : Json(S.UserJson(me, true));
});
app.MapPost("/api/users/current", (HttpContext ctx) => {
    User u = S.NewGuest();
    SetSession(ctx, u);
    return Json(S.UserJson(u, true));
});
IResult LogIn(HttpContext ctx) {
    Body b = B(ctx);
    User u = S.UserByEmail(b.Get("email"));
    if (u == null || u.Password == null || u.Password != b.Get("password")) return Error(401, "Login failed", "The e-mail or password is not right.");
    SetSession(ctx, u);
    S.AcceptInvites(u);
    return Json(S.UserJson(u, true));
}
app.MapPost("/api/session", (HttpContext ctx) => LogIn(ctx));
app.MapPost("/api/login/email", (HttpContext ctx) => LogIn(ctx));
app.MapGet("/api/session", (HttpContext ctx) => {
    User u = S.UserByToken(ctx.Request.Query["authtoken"]);
    if (u == null) return Error(403, "Unknown token", "The authtoken is not known.");
    SetSession(ctx, u);
    return Json(new JsonObject { ["userid"] = u.Id, ["loggedin"] = true });
});
app.MapGet("/api/users/{userid:int}", (HttpContext ctx, int userid) => {
    User u = S.UserById(userid);
    return u == null ? Error(404, "Not found", "No user " + userid) : Json(S.UserJson(u, Own(ctx, userid) != null));
});
app.MapGet("/api/users/guid/{guid}", (HttpContext ctx, string guid) => {
    User u = S.UserByGuid(guid);
    return u == null ? Error(404, "Not found", "No user " + guid) : Json(S.UserJson(u, u == Me(ctx)));
});
app.MapPut("/api/users/{userid:int}", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not your profile.");
    Body b = B(ctx);
    me.Blurb = b.Get("blurb") ?? me.Blurb;
    me.LoveOcean = b.Get("love_ocean_blurb") ?? me.LoveOcean;
    me.Nickname = b.Get("nickname") ?? me.Nickname;
    me.Location = b.Get("location") ?? me.Location;
    return Json(S.UserJson(me, true));
});
app.MapPost("/api/users/{userid:int}/avatar", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    byte[] data = B(ctx).File("avatar");
    if (me == null) return Error(403, "Forbidden", "Not your profile.");
    if (data == null || data.Length == 0) return Error(400, "No image", "The avatar file is missing.");
    me.AvatarBytes = data;
    me.Avatar = "/api/users/" + me.Id + "/avatar.png?v=" + S.NextId();
    return Json(new JsonObject { ["avatar"] = S.Abs(me.Avatar) });
});
app.MapGet("/api/users/{userid:int}/avatar.png", (int userid) => {
    User u = S.UserById(userid);
    return Results.Bytes(u != null && u.AvatarBytes != null ? u.AvatarBytes : blankPng, "image/png");
});
app.MapGet("/api/users/{userid:int}/spheres", (int userid) => {
    User u = S.UserById(userid);
    return u == null ? Error(404, "Not found", "No user") : Json(Arr(u.Spheres.Select(s => (JsonNode)s)));
});
app.MapGet("/api/users/{userid:int}/packages", (int userid) => {
    User u = S.UserById(userid);
    return u == null ? Error(404, "Not found", "No user") : Json(Arr(u.Packages.Select(p => (JsonNode)new JsonObject { ["package"] = p })));
});
app.MapGet("/api/users/{userid:int}/score", (int userid) => {
    User u = S.UserById(userid);
    return u == null ? Error(404, "Not found", "No user") : Json(new JsonObject { ["user"] = new JsonObject { ["userid"] = u.Id, ["_credits"] = u.Credits, ["points"] = u.Points, ["level"] = S.Level(u.Points) } });
});

// --- Owned fish, purchases, tags and clicks ---
app.MapGet("/api/users/{userid:int}/owned", (HttpContext ctx, int userid) => {
    DateTime since = State.ParseTime(ctx.Request.Query["createdSince"]) ?? DateTime.MinValue;
    return Json(Arr(S.OwnedList.Where(o => o.UserId == userid && o.ChangedAt >= since).Take(Q(ctx, "limit", 1000)).Select(o => (JsonNode)S.OwnedJson(o))));
});
IResult ChangeOwned(HttpContext ctx, int id) {
    User me = Me(ctx);
    Owned o = S.OwnedList.FirstOrDefault(x => x.Id == id);
    if (o == null) return Error(404, "Not found", "No owned fish " + id);
    if (me == null || o.UserId != me.Id) return Error(403, "Forbidden", "Not your fish.");
    Body b = B(ctx);
    if (b.Get("ownedMomentAt") != null) o.OwnedMomentAt = State.Stamp(DateTime.UtcNow);
    if (b.Get("name") != null) o.Name = b.Get("name");
    o.ChangedAt = DateTime.UtcNow;
    return Json(S.OwnedJson(o));
}
app.MapPut("/api/users/{userid:int}/owned/{id:int}", (HttpContext ctx, int userid, int id) => ChangeOwned(ctx, id));
app.MapPut("/api/owned/{id:int}", (HttpContext ctx, int id) => ChangeOwned(ctx, id));
app.MapPost("/api/users/{userid:int}/owned/{id:int}/clicks", (HttpContext ctx, int userid, int id) => {
    User me = Me(ctx);
    Owned o = S.OwnedList.FirstOrDefault(x => x.Id == id && x.UserId == userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in.");
    if (o == null) return Error(404, "Not found", "No owned fish " + id);
    o.Clicks++;
    bool first = me.OwnedTags.Add(id);
    if (first && o.UserId != me.Id) S.AddPoints(me, S.ActionPoints("tagged_owned_species_first_time"));
    return Json(new JsonObject { ["userownedvariantid"] = id, ["clicks"] = o.Clicks, ["first_click"] = first });
});
app.MapPost("/api/users/{userid:int}/purchases", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    Body b = B(ctx);
    int variantId, count;
    if (!int.TryParse(b.Get("variantid"), out variantId)) return Error(400, "Bad request", "variantid is missing.");
    if (!int.TryParse(b.Get("count"), out count) || count < 1) count = 1;
    JsonObject v = S.Variant(variantId);
    if (v == null) return Error(404, "Not found", "No variant " + variantId);
    if (v["forsale"] != null && !(bool)v["forsale"]) return Error(403, "Not for sale", (string)v["name"] + " is not for sale.");
    if (v["limitedcount"] != null && S.OwnedList.Count(o => o.VariantId == variantId) + count > (int)v["limitedcount"])
        return Error(410, "Sold out", "Every " + (string)v["name"] + " has found a home.");
    int cost = (int)v["buyprice"] * count;
    if (me.Credits < cost) return Error(402, "Not enough credits", "This costs " + cost + " credits; you have " + me.Credits + ".");
    me.Credits -= cost;
    JsonArray bought = new JsonArray();
    for (int i = 0; i < count; i++) bought.Add(S.OwnedJson(S.AddOwned(me, variantId, (string)S.Sphere((int)v["sphereid"])["name"], null)));
    S.AddPoints(me, S.ActionPoints("purchased_fish") * count);
    return Json(bought);
});
app.MapGet("/api/users/{userid:int}/tags", (int userid) => {
    User u = S.UserById(userid);
    return u == null ? Error(404, "Not found", "No user") : Json(Arr(u.Tags.Select(t => (JsonNode)new JsonObject { ["itemvariantid"] = t })));
});
app.MapPost("/api/users/{userid:int}/tags/{variantid:int}", (HttpContext ctx, int userid, int variantid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    if (S.Variant(variantid) == null) return Error(404, "Not found", "No variant " + variantid);
    bool first = me.Tags.Add(variantid);
    return Json(new JsonObject { ["itemvariantid"] = variantid, ["first"] = first });
});
app.MapGet("/api/users/{userid:int}/owned-tags", (int userid) => {
    User u = S.UserById(userid);
    return u == null ? Error(404, "Not found", "No user") : Json(Arr(u.OwnedTags.Select(t => (JsonNode)new JsonObject { ["userownedvariantid"] = t })));
});

// --- Daily reward and notifications ---
bool RewardWaiting(User u) {
    if (u.RewardClaimedAt == null) return true;
    int minutes = (int)S.World["scoreActions"]["daily_reward"]["reward_override_minutes"];
    TimeSpan since = DateTime.UtcNow - u.RewardClaimedAt.Value;
    return minutes > 0 ? since.TotalMinutes >= minutes : since.TotalDays >= 1;
}
app.MapGet("/api/users/{userid:int}/rewards", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    JsonObject j = new JsonObject { ["available"] = RewardWaiting(me) };
    if (me.RewardClaimedAt != null) j["claimedAt"] = State.Iso(me.RewardClaimedAt.Value);
    return Json(j);
});
app.MapPost("/api/users/{userid:int}/rewards", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    if (!RewardWaiting(me)) return Error(409, "Already claimed", "Come back tomorrow for your next reward.");
    me.RewardClaimedAt = DateTime.UtcNow;
    S.AddPoints(me, S.ActionPoints("daily_reward"));
    return Json(new JsonObject { ["claimedAt"] = State.Iso(me.RewardClaimedAt.Value), ["points"] = me.Points });
});
app.MapGet("/api/users/{userid:int}/notifications", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    List<JsonObject> list = me.Notifications.Take(Q(ctx, "limit", 5)).ToList();
    me.Notifications.RemoveRange(0, list.Count);
    return Json(Arr(list));
});

// --- Connections, gifts, invites ---
app.MapGet("/api/users/{userid:int}/connections/new", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    List<User> followers = S.Users.Where(u => u.Follows.Contains(me.Id)).ToList();
    List<User> fresh = followers.Skip(me.SeenFollowers).ToList();
    me.SeenFollowers = followers.Count;
    return Json(Arr(fresh.Select(u => (JsonNode)new JsonObject { ["userid"] = u.Id, ["nickname"] = u.Nickname, ["avatar"] = S.Abs(u.Avatar ?? "/unity/img/user-avatar-default-icon.png") })));
});
IResult Connect(HttpContext ctx, int userid, int other, bool follow) {
    User me = Own(ctx, userid);
    User them = S.UserById(other);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    if (them == null || them == me) return Error(404, "Not found", "No user " + other);
    if (follow && me.Follows.Add(other)) S.Notify(them, "follow", (me.Nickname.Length > 0 ? me.Nickname : "A diver") + " now follows you.");
    if (!follow) me.Follows.Remove(other);
    return Json(new JsonObject { ["userid"] = me.Id, ["otheruserid"] = other, ["following"] = me.Follows.Contains(other) });
}
app.MapPost("/api/users/{userid:int}/connections/{other:int}", (HttpContext ctx, int userid, int other) => Connect(ctx, userid, other, true));
app.MapDelete("/api/users/{userid:int}/connections/{other:int}", (HttpContext ctx, int userid, int other) => Connect(ctx, userid, other, false));
JsonObject GiftJson(Gift g) {
    return new JsonObject { ["id"] = g.Id, ["itemvariantid"] = g.VariantId, ["fromuserid"] = g.FromUserId, ["touserid"] = g.ToUserId, ["message"] = g.Message,
        ["claimed"] = g.Claimed, ["urls"] = new JsonObject { ["claim"] = "/api/users/" + g.ToUserId + "/gifts/" + g.Id + "/claim" } };
}
app.MapGet("/api/users/{userid:int}/gifts", (HttpContext ctx, int userid) => {
    if (Own(ctx, userid) == null) return Error(403, "Forbidden", "Not logged in as this user.");
    string claimed = ctx.Request.Query["claimed"];
    return Json(Arr(S.Gifts.Where(g => g.ToUserId == userid && (claimed == null || g.Claimed == (claimed == "1" || claimed == "true"))).Select(g => (JsonNode)GiftJson(g))));
});
app.MapPost("/api/users/{userid:int}/gifts", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    Body b = B(ctx);
    int to, variantId;
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    if (!int.TryParse(b.Get("touserid"), out to) || S.UserById(to) == null) return Error(404, "Not found", "No such diver.");
    if (!int.TryParse(b.Get("itemvariantid") ?? b.Get("variantid"), out variantId) || S.Variant(variantId) == null) return Error(404, "Not found", "No such species.");
    int cost = (int)S.Variant(variantId)["buyprice"];
    if (me.Credits < cost) return Error(402, "Not enough credits", "This gift costs " + cost + " credits.");
    me.Credits -= cost;
    Gift g = new Gift { Id = S.NextId(), FromUserId = me.Id, ToUserId = to, VariantId = variantId, Message = b.Get("message") ?? "" };
    S.Gifts.Add(g);
    S.Notify(S.UserById(to), "gift", "You received a gift!");
    return Json(GiftJson(g));
});
app.MapPost("/api/users/{userid:int}/gifts/{id:int}/claim", (HttpContext ctx, int userid, int id) => {
    User me = Own(ctx, userid);
    Gift g = S.Gifts.FirstOrDefault(x => x.Id == id && x.ToUserId == userid);
    if (me == null) return Error(403, "Forbidden", "Not your gift.");
    if (g == null) return Error(404, "Not found", "No gift " + id);
    if (g.Claimed) return Error(409, "Already claimed", "This gift was already claimed.");
    g.Claimed = true;
    Owned o = S.AddOwned(me, g.VariantId, "A gift", null);
    S.AddPoints(me, S.ActionPoints("purchased_fish"));
    return Json(new JsonObject { ["ownedVariant"] = S.OwnedJson(o) });
});
app.MapPost("/api/users/{userid:int}/invites", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    Body b = B(ctx);
    string email = (b.Get("toemail") ?? "").Trim();
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    if (me.Guest) return Error(403, "Register first", "Register to invite your friends.");
    if (email.IndexOf('@') < 1 || email.IndexOf('@') == email.Length - 1) return Error(400, "Invalid e-mail", "Please enter a valid e-mail address.");
    if (string.Equals(email, me.Email, StringComparison.OrdinalIgnoreCase)) return Error(400, "That's you", "You can't invite yourself.");
    if (S.Invites.Any(i => i.FromUserId == me.Id && string.Equals(i.ToEmail, email, StringComparison.OrdinalIgnoreCase))) return Error(409, "Already invited", email + " was already invited.");
    S.Invites.Add(new Invite { FromUserId = me.Id, ToEmail = email, ToName = b.Get("toname"), Message = b.Get("message") });
    return Json(new JsonObject { ["toemail"] = email, ["invites"] = S.Invites.Count(i => i.FromUserId == me.Id) });
});
app.MapGet("/api/users/{userid:int}/invite-rewards", (HttpContext ctx, int userid) => {
    if (Own(ctx, userid) == null) return Error(403, "Forbidden", "Not logged in as this user.");
    return Json(Arr(S.Rewards.Where(r => r.UserId == userid).Select(r => (JsonNode)new JsonObject {
        ["id"] = r.Id, ["itemvariantid"] = r.VariantId, ["userid"] = r.InviteeId, ["claimedAt"] = r.ClaimedAt == null ? null : State.Iso(r.ClaimedAt.Value),
        ["urls"] = new JsonObject { ["claim"] = "/api/users/" + userid + "/invite-rewards/" + r.Id + "/claim", ["fromuser"] = "/api/users/" + r.InviteeId } })));
});
app.MapPost("/api/users/{userid:int}/invite-rewards/{id:int}/claim", (HttpContext ctx, int userid, int id) => {
    User me = Own(ctx, userid);
    InviteReward r = S.Rewards.FirstOrDefault(x => x.Id == id && x.UserId == userid);
    if (me == null) return Error(403, "Forbidden", "Not your reward.");
    if (r == null) return Error(404, "Not found", "No reward " + id);
    if (r.ClaimedAt != null) return Error(409, "Already claimed", "This reward was already claimed.");
    r.ClaimedAt = DateTime.UtcNow;
    Owned o = S.AddOwned(me, r.VariantId, "Invite reward", null);
    S.AddPoints(me, S.ActionPoints("purchased_fish"));
    return Json(new JsonObject { ["rewardVariant"] = S.OwnedJson(o) });
});

// --- Missions ---
app.MapGet("/api/users/{userid:int}/missions", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    bool complete = ctx.Request.Query["status"] == "complete";
    int size = (int)S.World["missionPageSize"];
    List<JsonNode> page = S.World["missions"].AsArray().Cast<JsonObject>()
        .Where(m => (me.Missions.ContainsKey((int)m["id"]) && me.Missions[(int)m["id"]].Complete) == complete)
        .Skip((Math.Max(Q(ctx, "page", 1), 1) - 1) * size).Take(size)
        .Select(m => (JsonNode)S.MissionJson(m, me.Missions.ContainsKey((int)m["id"]) ? me.Missions[(int)m["id"]] : null)).ToList();
    return Json(new JsonObject { ["missions"] = Arr(page), ["total"] = page.Count });
});
app.MapPost("/api/users/{userid:int}/missions/{id:int}/progress", (HttpContext ctx, int userid, int id) => {
    User me = Own(ctx, userid);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    if (S.Mission(id) == null) return Error(404, "Not found", "No mission " + id);
    Body b = B(ctx);
    MissionProgress p = me.Missions.ContainsKey(id) ? me.Missions[id] : (me.Missions[id] = new MissionProgress());
    int progress;
    if (int.TryParse(b.Get("progress"), out progress)) p.Progress = progress;
    p.Complete = p.Complete || b.Get("complete") == "1" || b.Get("complete") == "true";
    foreach (KeyValuePair<string, string> f in b.Fields.Where(f => f.Key.StartsWith("metadata[") && f.Key.EndsWith("]"))) {
        int n;
        if (p.Metadata == null) p.Metadata = new JsonObject();
        p.Metadata[f.Key.Substring(9, f.Key.Length - 10)] = int.TryParse(f.Value, out n) ? (JsonNode)n : f.Value;
    }
    return Json(S.MissionJson(S.Mission(id), p));
});

// --- Feeds ---
IResult Feed(HttpContext ctx, Func<FeedEvent, bool> which) {
    DateTime? since = State.ParseTime(ctx.Request.Query["createdSince"]);
    string type = ctx.Request.Query["type"];
    return Json(Arr(S.Events.Where(e => which(e) && (since == null || e.CreatedAt > since.Value) && (type == null || e.Type == type))
        .OrderByDescending(e => e.CreatedAt).ThenByDescending(e => e.Id).Take(Q(ctx, "limit", 100)).Select(e => (JsonNode)S.EventJson(e))));
}
app.MapGet("/api/feeds/public", (HttpContext ctx) => Feed(ctx, e => true));
app.MapGet("/api/users/{userid:int}/feed", (HttpContext ctx, int userid) => {
    User u = S.UserById(userid);
    if (u == null) return Error(404, "Not found", "No user " + userid);
    return Feed(ctx, e => e.UserId == u.Id || u.Follows.Contains(e.UserId));
});
app.MapPost("/api/users/{userid:int}/feed", (HttpContext ctx, int userid) => {
    User me = Own(ctx, userid);
    Body b = B(ctx);
    if (me == null) return Error(403, "Forbidden", "Not logged in as this user.");
    if (string.IsNullOrEmpty(b.Get("type"))) return Error(400, "Bad request", "type is missing.");
    return Json(S.EventJson(S.AddEvent(me.Id, b.Get("type"), b.Get("content") ?? "", b.Get("metadata"), b.Get("image"), DateTime.UtcNow)));
});
app.MapGet("/api/feeds/system", () => {
    int n = 0;
    return Json(Arr(S.World["systemEvents"].AsArray().Select(e => (JsonNode)new JsonObject { ["id"] = ++n, ["userid"] = 0, ["type"] = (string)e["type"],
        ["content"] = (string)e["content"], ["createdAt"] = State.Iso(S.Started.AddMinutes(-n)) })));
});

// --- Times Square shared experience ---
JsonObject ExperienceJson(Experience x) {
    JsonObject j = new JsonObject { ["id"] = x.Id, ["promotionid"] = x.PromotionId, ["startedAt"] = State.Iso(x.StartedAt),
        ["urls"] = new JsonObject { ["url"] = "/api/shared-experience/" + x.Id, ["diveins"] = "/api/shared-experience/" + x.Id + "/diveins" } };
    if (x.EndsAt != null) j["endsAt"] = State.Iso(x.EndsAt.Value);
    return j;
}
app.MapPost("/api/shared-experience", (HttpContext ctx) => {
    string promotion = B(ctx).Get("promotionid");
    if (string.IsNullOrEmpty(promotion)) return Error(400, "Bad request", "promotionid is missing.");
    Experience x = S.Experiences.LastOrDefault(e => e.PromotionId == promotion && (e.EndsAt == null || e.EndsAt > DateTime.UtcNow));
    if (x == null) {
        x = new Experience { Id = S.NextId(), PromotionId = promotion, StartedAt = DateTime.UtcNow };
        S.Experiences.Add(x);
    }
    return Json(ExperienceJson(x));
});
app.MapPut("/api/shared-experience/{id:int}", (HttpContext ctx, int id) => {
    Body b = B(ctx);
    Experience x = S.Experiences.FirstOrDefault(e => e.Id == id);
    int timeout;
    if (x == null) return Error(404, "Not found", "No shared experience " + id);
    if (b.Get("secret") != (string)S.World["sharedExperienceSecret"]) return Error(403, "Forbidden", "Wrong secret.");
    if (!int.TryParse(b.Get("timeout"), out timeout)) return Error(400, "Bad request", "timeout is missing.");
    x.EndsAt = DateTime.UtcNow.AddSeconds(timeout);
    return Json(ExperienceJson(x));
});
app.MapGet("/api/shared-experience/{id:int}/diveins", (int id) => {
    Experience x = S.Experiences.FirstOrDefault(e => e.Id == id);
    if (x == null) return Error(404, "Not found", "No shared experience " + id);
    List<int> divers = S.Events.Where(e => e.Type == "divein" && e.CreatedAt >= x.StartedAt).OrderByDescending(e => e.CreatedAt).Select(e => e.UserId).Distinct().ToList();
    return Json(Arr(divers.Select(S.UserById).Where(u => u != null).Select(u => (JsonNode)new JsonObject { ["userid"] = u.Id, ["nickname"] = u.Nickname,
        ["avatar"] = S.Abs(u.Avatar ?? "/unity/img/user-avatar-default-icon.png") })));
});

// --- Metrics ---
app.MapPost("/api/track", (HttpContext ctx) => {
    Body b = B(ctx);
    int count;
    int.TryParse(b.Get("numevents"), out count);
    for (int i = 1; i <= count; i++) if (b.Get("event" + i) != null) S.Metrics.Add(b.Get("runtimeID") + ";" + b.Get("event" + i));
    return Json(new JsonObject { ["stored"] = count, ["total"] = S.Metrics.Count });
});
app.MapGet("/api/track", () => Json(new JsonObject { ["total"] = S.Metrics.Count, ["events"] = Arr(S.Metrics.Skip(Math.Max(0, S.Metrics.Count - 100)).Select(m => (JsonNode)m)) }));

// --- Web pages, and the web store's billing service, which answers unpaid ---
app.MapGet("/web/panels/{name}", (string name) => Html("ElneDex " + name + " panel", "<p>Panel page of the stand-in server.</p>"));
// The sign-up page's form: a new member account from e-mail, password and nickname, answered as the user JSON the page hands to SignedUp.
app.MapPost("/web/panels/signup", (HttpContext ctx) => {
    Body b = B(ctx);
    if (string.IsNullOrWhiteSpace(b.Get("email")) || string.IsNullOrEmpty(b.Get("password")) || string.IsNullOrWhiteSpace(b.Get("nickname"))) return Error(400, "Signup Data Invalid", "Please fill out your e-mail, password and nickname to sign up.");
    if (S.UserByEmail(b.Get("email")) != null) return Error(409, "Signup Failed", "An account with this e-mail already exists - please log in.");
    User u = S.NewGuest();
    u.Guest = false;
    u.Email = b.Get("email").Trim();
    u.Password = b.Get("password");
    u.Nickname = b.Get("nickname").Trim();
    SetSession(ctx, u);
    return Json(S.UserJson(u, true));
});
app.MapGet("/web/facebook/invite", () => Html("Invite your friends", "<p>Facebook invite page of the stand-in server.</p>"));
app.MapGet("/web/facebook/auth", () => Html("Connect with Facebook", "<p>Facebook sign-in page of the stand-in server.</p>"));
app.MapPost("/web/facebook/auth", (HttpContext ctx) => {
    User me = Me(ctx);
    if (me == null) return Error(403, "Not logged in", "No session for this device.");
    if (me.FacebookToken.Length == 0) { me.FacebookToken = State.NewToken(); me.FacebookUserId = 100000 + me.Id; }
    return Json(S.UserJson(me, true));
});
app.MapGet("/twitter/home", (HttpContext ctx) => Html("Share on Twitter", "<p>Tweet page of the stand-in server: " + System.Net.WebUtility.HtmlEncode(ctx.Request.Query["status"]) + "</p>"));
app.MapGet("/web/update", () => Html("Update ElneDex", "<p>Update page of the stand-in server.</p>"));
app.MapPost("/web/store/checkout", () => Json(new JsonObject { ["paid"] = false, ["status"] = "unpaid", ["title"] = "Payment not taken", ["content"] = "The store takes no payments here." }, 402));

// --- Outside services: Facebook Graph, the metrics diary, the IP lookup ---
IResult GraphPost(HttpContext ctx, string kind) {
    string token = ctx.Request.Query["access_token"];
    // Only tokens this server handed out through POST /web/facebook/auth pass this check. The real
    // Graph API accepts tokens issued by Facebook. Any other token gets the 190 OAuthException
    // answer here.
    User u = S.Users.FirstOrDefault(x => x.FacebookToken.Length > 0 && x.FacebookToken == token);
    if (u == null) return Json(new JsonObject { ["error"] = new JsonObject { ["message"] = "Invalid OAuth access token.", ["type"] = "OAuthException", ["code"] = 190 } }, 400);
    Body b = B(ctx);
    if (kind == "photos" && b.File("source") == null) return Json(new JsonObject { ["error"] = new JsonObject { ["message"] = "Requires upload file", ["type"] = "OAuthException", ["code"] = 324 } }, 400);
    string id = S.NextId().ToString();
    JsonObject post = new JsonObject { ["id"] = kind == "photos" ? id : u.FacebookUserId + "_" + id, ["kind"] = kind, ["message"] = b.Get("message") };
    if (kind == "photos") post["post_id"] = u.FacebookUserId + "_" + id;
    // The post is only kept in this server's memory and is never shown anywhere, unlike the real
    // Graph API, which publishes it to the user's feed or photos.
    S.GraphPosts.Add(post);
    JsonObject answer = (JsonObject)post.DeepClone();
    answer.Remove("kind");
    answer.Remove("message");
    return Json(answer);
}
app.MapPost("/graph/me/feed", (HttpContext ctx) => GraphPost(ctx, "feed"));
app.MapPost("/graph/me/photos", (HttpContext ctx) => GraphPost(ctx, "photos"));
app.MapPost("/diary/{**rest}", (HttpContext ctx) => {
    Body b = B(ctx);
    byte[] file = b.File("file");
    if (b.Get("key") == null || file == null) return Results.Text("<Error><Code>InvalidArgument</Code></Error>", "application/xml", Encoding.UTF8, 400);
    S.Diary[b.Get("key")] = Encoding.UTF8.GetString(file);
    return Results.StatusCode(204);
});
// Answers the address of the connection itself, which is the loopback address because the server
// listens only on 127.0.0.1. A public IP lookup service would report the caller's public address
// instead.
app.MapGet("/ip/{**rest}", (HttpContext ctx) => Results.Text(ctx.Connection.RemoteIpAddress.MapToIPv4().ToString(), "text/plain"));

// --- Placeholder art: images are a blank PNG, anything else a placeholder bundle ---
IResult Art(string path) {
    string ext = Path.GetExtension(path ?? "").ToLowerInvariant();
    return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".gif" ? Results.Bytes(blankPng, "image/png") : Results.Bytes(placeholderBundle, "application/octet-stream");
}
app.MapGet("/unity/img/{**path}", (string path) => Results.Bytes(blankPng, "image/png"));
app.MapGet("/localfiles/public/{**path}", (string path) => Art(path));
app.MapFallback((HttpContext ctx) => ctx.Request.Method == "GET" && Path.HasExtension(ctx.Request.Path.Value) ? Art(ctx.Request.Path.Value)
    : Error(404, "Not found", ctx.Request.Method + " " + ctx.Request.Path + " is not served here."));

await app.StartAsync();
Console.WriteLine("listening on http://127.0.0.1:" + port);
Console.Out.Flush();
await app.WaitForShutdownAsync();

// Compares dotted versions part by part as numbers.
static int Compare(string a, string b) {
    string[] x = (a ?? "0").Split('.'), y = (b ?? "0").Split('.');
    for (int i = 0; i < Math.Max(x.Length, y.Length); i++) {
        int p = 0, q = 0;
        if (i < x.Length) int.TryParse(new string(x[i].TakeWhile(char.IsDigit).ToArray()), out p);
        if (i < y.Length) int.TryParse(new string(y[i].TakeWhile(char.IsDigit).ToArray()), out q);
        if (p != q) return p.CompareTo(q);
    }
    return 0;
}

// A 1x1 transparent PNG.
static byte[] BlankPng() {
    MemoryStream z = new MemoryStream();
    using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(new byte[] { 0, 0, 0, 0, 0 });
    MemoryStream png = new MemoryStream();
    png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
    Chunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 });
    Chunk(png, "IDAT", z.ToArray());
    Chunk(png, "IEND", new byte[0]);
    return png.ToArray();
}

static void Chunk(Stream s, string type, byte[] data) {
    byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
    uint crc = 0xFFFFFFFF;
    foreach (byte b in typed) {
        crc ^= b;
        for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
    }
    crc ^= 0xFFFFFFFF;
    s.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
    s.Write(typed);
    s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
}

// The fields of a request body: JSON, a form or a multipart form with files.
class Body {
    public Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

    public string Get(string name) { return Fields.ContainsKey(name) ? Fields[name] : null; }
    public byte[] File(string name) { return Files.ContainsKey(name) ? Files[name] : null; }

    public static async Task<Body> Read(HttpRequest request) {
        Body b = new Body();
        if (request.HasFormContentType) {
            IFormCollection form = await request.ReadFormAsync();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> f in form) b.Fields[f.Key] = f.Value.ToString();
            foreach (IFormFile file in form.Files) {
                MemoryStream m = new MemoryStream();
                await file.CopyToAsync(m);
                b.Files[file.Name] = m.ToArray();
            }
            return b;
        }
        string text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
        if (text.TrimStart().StartsWith("{")) {
            try {
                foreach (KeyValuePair<string, JsonNode> f in JsonNode.Parse(text).AsObject()) {
                    b.Fields[f.Key] = f.Value == null ? null : f.Value.GetValueKind() == JsonValueKind.String ? (string)f.Value : f.Value.ToJsonString();
                }
            } catch (JsonException) {
            }
        }
        return b;
    }
}

// The index of the API: every key the client looks up, with the variables it fills.
static class Urls {
    public const string Index = @"{
 ""allSpheres"": ""/api/spheres"", ""geoLocatedSphere"": ""/api/spheres/geolocated"", ""allSets"": ""/api/sets"",
 ""getRoamers"": ""/api/roamers"", ""celebrities"": ""/api/celebrities"", ""inviteRewards"": ""/api/invite-rewards"",
 ""systemEvents"": ""/api/feeds/system"", ""publicFeed"": ""/api/feeds/public"", ""timesSquareFeedFilters"": ""/api/ts/feed-filters"",
 ""genericDataFile"": ""/api/data/{filename}"", ""sharedExperience"": ""/api/shared-experience"",
 ""blueWhaleMigrationData"": ""/api/whale/migration"", ""blueWhaleZone"": ""/api/whale/zone"", ""clientSettings"": ""/api/client-settings"",
 ""sideMessages"": ""/api/side-messages"", ""track"": ""/api/track"", ""status"": ""/api/status"", ""scoreActions"": ""/api/score/actions"",
 ""scoreLevels"": ""/api/score/levels"", ""tutorialContent"": ""/api/tutorial"", ""helperMessages"": ""/api/helper-messages"", ""fuedata"": ""/api/fue"",
 ""versionCheck"": ""/api/version-check"", ""facebookInvite"": ""/web/facebook/invite"", ""facebookAuth"": ""/web/facebook/auth"", ""session"": ""/api/session"",
 ""panels"": {""global"": ""/web/panels/global"", ""info"": ""/web/panels/info"", ""utility"": ""/web/panels/utility"", ""signup"": ""/web/panels/signup""},
 ""missions"": {""unstartedMissions"": ""/api/users/{userid}/missions?status=unstarted&page="",
   ""completeMissions"": ""/api/users/{userid}/missions?status=complete&page="",
   ""updateMissionProgress"": ""/api/users/{userid}/missions/{missionid}/progress""},
 ""passport"": {""Native"": ""/api/users/{userid}/tags"", ""MyOwnedTags"": ""/api/users/{userid}/owned-tags""},
 ""purchase"": {""purchaseItem"": ""/api/users/{userid}/purchases""},
 ""variant"": {""singleVariant"": ""/api/variants/{variantid}"", ""multipleVariants"": ""/api/variants{?variantids}"",
   ""limitedEdition"": ""/api/variants/limited"", ""leSpawnCount"": ""/api/variants/{variantid}/spawns{?time}"",
   ""leAddSpawn"": ""/api/variants/{variantid}/spawns{?time}""},
 ""user"": {""currentUser"": ""/api/users/current"", ""byID"": ""/api/users/{userid}"", ""byGUID"": ""/api/users/guid/{userguid}"",
   ""ownedSpheres"": ""/api/users/{userid}/spheres"", ""ownedPackages"": ""/api/users/{userid}/packages"",
   ""ownedVariants"": ""/api/users/{userid}/owned"", ""ownedVariant"": ""/api/users/{userid}/owned/{ownedvariantid}"",
   ""taggedVariant"": ""/api/users/{userid}/tags/{variantid}"", ""taggedOwnedVariant"": ""/api/users/{userid}/owned/{ownedvariantid}/clicks"",
   ""score"": ""/api/users/{userid}/score"", ""rewards"": ""/api/users/{userid}/rewards"", ""notificationsNew"": ""/api/users/{userid}/notifications"",
   ""connectionNotifications"": ""/api/users/{userid}/connections/new"", ""connection"": ""/api/users/{userid}/connections/{otheruserid}"",
   ""gifts"": ""/api/users/{userid}/gifts"", ""invite"": ""/api/users/{userid}/invites"", ""inviterewards"": ""/api/users/{userid}/invite-rewards"",
   ""feed"": ""/api/users/{userid}/feed"", ""feedEvent"": ""/api/users/{userid}/feed"", ""loginEmail"": ""/api/login/email"",
   ""uploadAvatar"": ""/api/users/{userid}/avatar""}
}";
}
