// Stand-in for the game's server: the in-memory state, loaded from world.json and changed by the requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public class User {
    public int Id, Credits, Points, SphereId, SeenFollowers;
    public string Guid, Token, Email, Password, Nickname = "", Location = "", CountryCode = "", Avatar, Blurb = "", LoveOcean = "", FacebookToken = "";
    public long FacebookUserId;
    public bool Guest, Famous;
    public double Latitude, Longitude;
    public byte[] AvatarBytes;
    public DateTime? RewardClaimedAt;
    public List<int> Spheres = new List<int>();
    public List<string> Packages = new List<string>();
    public HashSet<int> Tags = new HashSet<int>();
    public HashSet<int> OwnedTags = new HashSet<int>();
    public HashSet<int> Follows = new HashSet<int>();
    public Dictionary<int, MissionProgress> Missions = new Dictionary<int, MissionProgress>();
    public List<JsonObject> Notifications = new List<JsonObject>();
}

public class Owned {
    public int Id, UserId, VariantId, Clicks;
    public string Name = "", Birthplace = "", OwnedMomentAt = "0000-00-00 00:00:00";
    public DateTime ChangedAt;
}

public class MissionProgress { public int Progress; public bool Complete; public JsonObject Metadata; }
public class FeedEvent { public int Id, UserId; public string Type, Content, Metadata, Image; public DateTime CreatedAt; }
public class Gift { public int Id, FromUserId, ToUserId, VariantId; public string Message; public bool Claimed; }
public class Invite { public int FromUserId; public string ToEmail, ToName, Message; public bool Accepted; }
public class InviteReward { public int Id, UserId, InviteeId, VariantId; public DateTime? ClaimedAt; }
public class Experience { public int Id; public string PromotionId; public DateTime StartedAt; public DateTime? EndsAt; }

public class State {
    public JsonObject World;
    public string BaseUrl = "";
    public DateTime Started = DateTime.UtcNow;
    public List<User> Users = new List<User>();
    public List<Owned> OwnedList = new List<Owned>();
    public List<FeedEvent> Events = new List<FeedEvent>();
    public List<Gift> Gifts = new List<Gift>();
    public List<Invite> Invites = new List<Invite>();
    public List<InviteReward> Rewards = new List<InviteReward>();
    public List<Experience> Experiences = new List<Experience>();
    public Dictionary<int, List<DateTime>> Spawns = new Dictionary<int, List<DateTime>>();
    public List<string> Metrics = new List<string>();
    public Dictionary<string, string> Diary = new Dictionary<string, string>();
    public List<JsonObject> GraphPosts = new List<JsonObject>();
    int nextUser = 100, nextOwned = 1000, nextEvent = 1, nextId = 1;

    public State(string path) {
        World = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        foreach (JsonNode a in World["accounts"].AsArray()) {
            User u = SeedUser(a);
            u.Email = (string)a["email"];
            u.Password = (string)a["password"];
            u.Credits = (int)a["credits"];
            u.Points = (int)a["points"];
            u.SphereId = a["sphereid"] != null ? (int)a["sphereid"] : 0;
            u.FacebookToken = a["facebooktoken"] != null ? (string)a["facebooktoken"] : "";
            u.FacebookUserId = a["facebookuserid"] != null ? (long)a["facebookuserid"] : 0;
            foreach (JsonNode s in a["spheres"].AsArray()) u.Spheres.Add((int)s);
            foreach (JsonNode p in a["packages"].AsArray()) u.Packages.Add((string)p);
            foreach (JsonNode v in a["owned"].AsArray()) AddOwned(u, (int)v, "Birth place", null).OwnedMomentAt = Stamp(Started);
            foreach (JsonNode f in a["follows"].AsArray()) u.Follows.Add((int)f);
            if (a["missionsComplete"] != null) foreach (JsonNode m in a["missionsComplete"].AsArray()) u.Missions[(int)m] = new MissionProgress { Complete = true };
        }
        foreach (JsonNode f in World["famousUsers"].AsArray()) {
            User u = SeedUser(f);
            u.Famous = true;
            foreach (JsonNode o in f["owned"].AsArray()) {
                OwnedList.Add(new Owned { Id = (int)o["id"], UserId = u.Id, VariantId = (int)o["variantid"], Name = (string)o["name"],
                    Birthplace = "Famous waters", OwnedMomentAt = Stamp(Started), ChangedAt = Started });
            }
        }
        foreach (JsonNode a in World["accounts"].AsArray()) {
            if (a["gifts"] == null) continue;
            foreach (JsonNode g in a["gifts"].AsArray()) {
                Gifts.Add(new Gift { Id = NextId(), FromUserId = (int)g["from"], ToUserId = (int)a["userid"], VariantId = (int)g["variantid"], Message = (string)g["message"] });
            }
        }
        foreach (JsonNode e in World["feedEvents"].AsArray()) {
            AddEvent((int)e["userid"], (string)e["type"], (string)e["content"], (string)e["metadata"], null, Started.AddMinutes(-(int)e["minutesAgo"]));
        }
    }

    User SeedUser(JsonNode a) {
        User u = new User { Id = (int)a["userid"], Nickname = (string)a["nickname"], Location = (string)a["location"], CountryCode = (string)a["countrycode"],
            Latitude = (double)a["latitude"], Longitude = (double)a["longitude"], Guid = System.Guid.NewGuid().ToString("N"), Token = NewToken(),
            Avatar = "/unity/img/avatar-" + (int)a["userid"] + ".png" };
        Users.Add(u);
        return u;
    }

    public static string NewToken() { return System.Guid.NewGuid().ToString("N") + System.Guid.NewGuid().ToString("N").Substring(0, 8); }
    public static string Iso(DateTime t) { return t.ToString("yyyy-MM-dd\\THH:mm:ss.fff\\Z", CultureInfo.InvariantCulture); }
    public static string Stamp(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
    public static DateTime? ParseTime(string s) {
        DateTime t;
        if (s != null && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t)) return t;
        return null;
    }

    public string Abs(string path) { return path != null && path.StartsWith("/") ? BaseUrl + path : path; }
    public JsonNode Clone(string key) { return World[key].DeepClone(); }

    public User UserByToken(string token) { return token == null ? null : Users.FirstOrDefault(u => u.Token == token); }
    public User UserById(int id) { return Users.FirstOrDefault(u => u.Id == id); }
    public User UserByGuid(string guid) {
        int id;
        return Users.FirstOrDefault(u => u.Guid == guid) ?? (int.TryParse(guid, out id) ? UserById(id) : null);
    }
    public User UserByEmail(string email) { return email == null ? null : Users.FirstOrDefault(u => string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase)); }

    public User NewGuest() {
        JsonNode n = World["newUser"];
        User u = new User { Id = nextUser++, Guest = true, Guid = System.Guid.NewGuid().ToString("N"), Token = NewToken(), Credits = (int)n["credits"],
            Points = (int)n["points"], Location = (string)n["location"], Latitude = (double)n["latitude"], Longitude = (double)n["longitude"] };
        foreach (JsonNode s in n["spheres"].AsArray()) u.Spheres.Add((int)s);
        Users.Add(u);
        return u;
    }

    public JsonObject Variant(int id) { return (JsonObject)World["variants"].AsArray().FirstOrDefault(v => (int)v["id"] == id); }
    public JsonObject Sphere(int id) { return (JsonObject)World["spheres"].AsArray().FirstOrDefault(s => (int)s["sphereid"] == id); }
    public JsonObject Mission(int id) { return (JsonObject)World["missions"].AsArray().FirstOrDefault(m => (int)m["id"] == id); }
    static T Get<T>(JsonNode n, string key, T fallback) { return n[key] != null ? n[key].GetValue<T>() : fallback; }

    public Owned AddOwned(User u, int variantId, string birthplace, string name) {
        JsonObject v = Variant(variantId);
        Owned o = new Owned { Id = nextOwned++, UserId = u.Id, VariantId = variantId, Birthplace = birthplace, Name = name ?? (string)v["name"], ChangedAt = DateTime.UtcNow };
        OwnedList.Add(o);
        return o;
    }

    public FeedEvent AddEvent(int userId, string type, string content, string metadata, string image, DateTime at) {
        // Whole milliseconds, as createdAt is written, so createdSince finds no event twice.
        at = new DateTime(at.Ticks - at.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        FeedEvent e = new FeedEvent { Id = nextEvent++, UserId = userId, Type = type, Content = content, Metadata = metadata, Image = image, CreatedAt = at };
        Events.Add(e);
        return e;
    }

    public int NextId() { return nextId++; }

    public int Level(int points) {
        int level = 1;
        foreach (JsonNode l in World["scoreLevels"].AsArray()) if (points >= (int)l["points"]) level = (int)l["level"];
        return level;
    }

    public int ActionPoints(string action) {
        JsonNode a = World["scoreActions"][action];
        return a == null ? 0 : (int)a["points_rewarded"];
    }

    // Adds points for a score action; each level passed pays its credits reward.
    public void AddPoints(User u, int points) {
        int before = Level(u.Points);
        u.Points += points;
        foreach (JsonNode l in World["scoreLevels"].AsArray()) {
            int level = (int)l["level"];
            if (level > before && u.Points >= (int)l["points"]) {
                int credits = (int)l["rewards"]["credits"];
                u.Credits += credits;
                Notify(u, "levelup-" + level, "You reached level " + level + " and earned " + credits + " credits!");
            }
        }
    }

    public void Notify(User u, string guid, string text) {
        u.Notifications.Add(new JsonObject { ["guid"] = guid + "-" + NextId(), ["notification"] = text, ["type"] = "usernotification", ["killcountlimit"] = 30 });
    }

    // An invited e-mail that logs in earns its inviter the next invite reward.
    public void AcceptInvites(User invitee) {
        foreach (Invite i in Invites.Where(i => !i.Accepted && string.Equals(i.ToEmail, invitee.Email, StringComparison.OrdinalIgnoreCase))) {
            i.Accepted = true;
            User inviter = UserById(i.FromUserId);
            JsonArray all = World["inviteRewards"].AsArray();
            int k = Math.Min(Rewards.Count(r => r.UserId == inviter.Id), all.Count - 1);
            Rewards.Add(new InviteReward { Id = NextId(), UserId = inviter.Id, InviteeId = invitee.Id, VariantId = (int)all[k]["itemvariantid"] });
            Notify(inviter, "invite", invitee.Nickname + " accepted your invite. A reward is waiting for you!");
        }
    }

    public JsonObject UserJson(User u, bool own) {
        string avatar = Abs(u.Avatar ?? "/unity/img/user-avatar-default-icon.png");
        JsonObject j = new JsonObject {
            ["userid"] = u.Id, ["id"] = u.Id, ["userguid"] = u.Guid, ["guest"] = u.Guest, ["_credits"] = u.Credits, ["points"] = u.Points,
            ["level"] = Level(u.Points), ["nickname"] = u.Nickname, ["location"] = u.Location, ["countrycode"] = u.CountryCode,
            ["latitude"] = u.Latitude, ["longitude"] = u.Longitude, ["avatars"] = new JsonObject { ["small"] = avatar }, ["avatar"] = avatar,
            ["facebookuserid"] = u.FacebookUserId, ["roles"] = 0, ["sphereid"] = u.SphereId, ["blurb"] = u.Blurb, ["love_ocean_blurb"] = u.LoveOcean
        };
        if (own) {
            j["authtoken"] = u.Token;
            j["facebooktoken"] = u.FacebookToken;
            j["email"] = u.Email;
        }
        return j;
    }

    public JsonObject OwnedJson(Owned o) {
        return new JsonObject {
            ["userownedvariantid"] = o.Id, ["id"] = o.Id, ["itemvariantid"] = o.VariantId, ["userid"] = o.UserId, ["birthplace"] = o.Birthplace,
            ["ownedMomentAt"] = o.OwnedMomentAt, ["name"] = o.Name, ["clicks"] = o.Clicks, ["createdAt"] = Iso(o.ChangedAt),
            ["urls"] = new JsonObject { ["self"] = "/api/owned/" + o.Id }
        };
    }

    public JsonObject VariantJson(JsonObject v) {
        string key = (string)v["urlkey"];
        JsonObject j = new JsonObject {
            ["id"] = (int)v["id"], ["itemid"] = (int)v["itemid"], ["sphereid"] = (int)v["sphereid"], ["urlkey"] = key, ["name"] = (string)v["name"],
            ["minspawncnt"] = (int)v["min"], ["maxspawncnt"] = (int)v["max"], ["purchasespawncnt"] = 1, ["buyprice"] = (int)v["buyprice"],
            ["weight"] = (int)v["weight"], ["limitedcount"] = Get(v, "limitedcount", 0), ["mustpurchasetospawn"] = Get(v, "mustpurchasetospawn", false),
            ["limitededition"] = Get(v, "limitededition", false), ["forsale"] = Get(v, "forsale", true), ["makerid"] = Get(v, "makerid", 0),
            ["metadata"] = new JsonObject { ["files"] = new JsonObject { ["image"] = "img/variants/" + key + "_%s.png" } },
            ["item"] = new JsonObject { ["type"] = (int)v["type"], ["name"] = (string)v["name"], ["urlkey"] = key,
                ["metadata"] = new JsonObject { ["files"] = new JsonObject { ["image"] = "img/items/" + key + "_%s.png", ["parent"] = key } } },
            ["info"] = new JsonArray(new JsonObject { ["latin_name"] = (string)v["latin"], ["info_txt"] = (string)v["name"] + " (" + (string)v["latin"] + ")",
                ["cause_partner_icon_url"] = "", ["cause_partner_txt"] = "", ["endangered_species_txt"] = Get(v, "endangered", "") }),
            ["schooling"] = new JsonArray(),
            ["version"] = new JsonObject { ["metadata"] = new JsonObject { ["files"] = new JsonObject { ["unity"] = "unity/critters/" + key + ".unity3d" } } }
        };
        User maker = UserById(Get(v, "makerid", 0));
        if (maker != null) {
            j["maker"] = new JsonObject { ["nickname"] = maker.Nickname, ["location"] = maker.Location, ["avatar"] = new JsonObject { ["small"] = Abs(maker.Avatar) } };
            j["avatar"] = Abs("/unity/img/avatar-" + maker.Id + "_%s.png");
        }
        return j;
    }

    public JsonObject SphereJson(JsonObject s) {
        int id = (int)s["sphereid"];
        return new JsonObject {
            ["sphereid"] = id, ["name"] = (string)s["name"], ["geolocation"] = (string)s["geolocation"], ["roamingimage"] = "/unity/img/roaming-" + id + ".png",
            ["startingsetid"] = (int)s["set"], ["image"] = "/unity/img/sphere-" + id + ".png", ["description"] = (string)s["description"],
            ["lowspecminpop"] = 5, ["lowspecmaxpop"] = 10, ["medspecminpop"] = 10, ["medspecmaxpop"] = 20, ["highspecminpop"] = 15, ["highspecmaxpop"] = 30,
            ["geolocpop"] = 5, ["roamerpercentage"] = 20, ["ownednativepercent"] = 30, ["ownednonnativepercent"] = 10,
            ["trueblu"] = Get(s, "trueblu", false), ["forsale"] = Get(s, "forsale", false), ["comingsoon"] = Get(s, "comingsoon", false),
            ["price"] = (int)s["price"], ["bundleurl"] = "unity/spheres/sphere-" + id + ".unity3d"
        };
    }

    public JsonObject MissionJson(JsonObject m, MissionProgress p) {
        string type = (string)m["type"];
        JsonObject meta = new JsonObject {
            ["subtype"] = Get(m, "subtype", ""), ["complete"] = Get(m, "complete", true), ["priority"] = 1, ["width"] = 400, ["height"] = 300,
            ["icon-url"] = "mission-" + type.ToLowerInvariant() + ".png", ["small-msg-text"] = Get(m, "small-msg-text", (string)m["name"]),
            ["small-msg-icon-url"] = "side-facebook.png"
        };
        if (m["limit"] != null) meta["limit"] = (int)m["limit"];
        if (m["variantid"] != null) meta["variantid"] = (int)m["variantid"];
        JsonObject j = new JsonObject { ["id"] = (int)m["id"], ["name"] = (string)m["name"], ["description"] = (string)m["description"], ["type"] = type, ["metadata"] = meta };
        if (p != null) j["progress"] = new JsonObject { ["progress"] = p.Progress, ["metadata"] = p.Metadata != null ? p.Metadata.DeepClone() : new JsonObject() };
        return j;
    }

    public JsonObject EventJson(FeedEvent e) {
        User u = UserById(e.UserId);
        JsonObject j = new JsonObject { ["id"] = e.Id, ["userid"] = e.UserId, ["type"] = e.Type, ["content"] = e.Content, ["createdAt"] = Iso(e.CreatedAt) };
        if (u != null) {
            j["nickname"] = u.Nickname;
            j["avatar"] = Abs(u.Avatar ?? "/unity/img/user-avatar-default-icon.png");
            j["countrycode"] = u.CountryCode;
        }
        if (e.Metadata != null) j["metadata"] = e.Metadata;
        if (e.Image != null) j["image"] = e.Image;
        return j;
    }
}
