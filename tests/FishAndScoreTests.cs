using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Collections;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// A fish's info and tags, owning and naming fish, purchases, gifts, points and the daily reward.
[Collection("Game")]
public class FishAndScoreTests
{
	// Asks the stand-in server as another client would: as the game's own user (its authtoken) or after logging in.
	static JsonNode Server(string method, string path, string json = null, HttpClient client = null)
	{
		client = client ?? new HttpClient();
		string sep = path.Contains("?") ? "&" : "?";
		HttpRequestMessage m = new HttpRequestMessage(new HttpMethod(method), "http://127.0.0.1:" + GameFixture.Port + path + sep + "authtoken=" + UserManager.MyUser.authtoken);
		if (json != null) m.Content = new StringContent(json, Encoding.UTF8, "application/json");
		HttpResponseMessage r = client.SendAsync(m).Result;
		string text = r.Content.ReadAsStringAsync().Result;
		return JsonNode.Parse(text.Length == 0 ? "null" : text) ?? JsonValue.Create((int)r.StatusCode);
	}

	static int Me { get { return UserManager.MyUser.userID; } }

	[Fact]
	public void FollowingAFishOpensItsInfoAndTagsIt()
	{
		Assert.True(Game.RunUntil(() => SimInstance.Instance.critters.Count > 0, 30));
		int variant = SimInstance.Instance.critters.First().dbVariantID;
		// What the event-stream notice of a new species does when clicked.
		Assert.True(Game.RunUntil(() => {
			CameraManager.AutoSwitchToFollowVariant(variant);
			GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTarget();
			return UserManager.MyUser.taggedVariantIDs.Contains(variant);
		}, 30));
		Assert.True(Game.RunUntil(() => Server("GET", "/api/users/" + Me + "/tags").AsArray().Any(t => (int)t["itemvariantid"] == variant), 10));
		GUIStateManager.CloseInfoPanel();
	}

	[Fact]
	public void ClickingAFishInViewFollowsItAndTagsIt()
	{
		Camera cam = CameraManager.GetCurrentCamera();
		CritterInfo aimed = null;
		// The user points the mouse at a fish in view, off any panel, and presses the button; fish
		// swim, so each try aims afresh, preferring a species not tagged yet.
		Assert.True(Game.RunUntil(() => {
			if (aimed != null && CameraManager.currentTarget == aimed.critterObject && UserManager.MyUser.taggedVariantIDs.Contains(aimed.dbVariantID)) return true;
			aimed = SimInstance.Instance.critters.Where(c => c.critterObject != null).OrderBy(c => UserManager.MyUser.taggedVariantIDs.Contains(c.dbVariantID)).FirstOrDefault(c => {
				Vector3 p = cam.WorldToScreenPoint(c.critterTransform.position);
				return p.z > 0 && p.x >= 0 && p.x < Screen.width && p.y >= 0 && p.y < Screen.height && AgentInteractionManager.Singleton.clickValidator.IsValidClick(new Vector2(p.x, Screen.height - p.y));
			});
			if (aimed != null) {
				EngineHost.MousePosition = cam.WorldToScreenPoint(aimed.critterTransform.position);
				EngineHost.PressKey(KeyCode.Mouse0);
			}
			return false;
		}, 60));
		EngineHost.MousePosition = Vector3.zero;
		Assert.True(Game.RunUntil(() => Server("GET", "/api/users/" + Me + "/tags").AsArray().Any(t => (int)t["itemvariantid"] == aimed.dbVariantID), 10));
		GUIStateManager.CloseInfoPanel();
	}

	[Fact]
	public void ARefusedTutorialPurchaseEndsTheStoreStepAndTheHudComesBack()
	{
		HttpClient pro = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
		Server("POST", "/api/session", "{\"email\":\"pro@example.com\",\"password\":\"ocean\"}", pro);
		// Gifts spend the pro player's credits down to 20-34, fewer than habitat 2's first starter fish costs (40).
		int credits = (int)Server("GET", "/api/users/2/score", null, pro)["user"]["_credits"];
		foreach (int[] gift in new[] { new[] { 109, 120 }, new[] { 106, 40 }, new[] { 108, 15 } })
			for (; credits - gift[1] >= 20; credits -= gift[1]) Server("POST", "/api/users/2/gifts", "{\"touserid\":3,\"itemvariantid\":" + gift[0] + "}", pro);
		// The pro player's tutorial, moved to habitat 2 by a page before its store opens.
		string output = Game.RunPlayer("waitfor nothanks\nclick nothanks\nwait 3\npage Global TravelToSphere 2\nwait 20\nclick skip\nwait 3\nclick skip\nwaitfor buy\nclick buy\nwaitfor OK\nclick OK\nwaitfor done\nclick done\nwaitfor nextcam\nscreen\nquit\n",
			400, "", "BLU_FORCE_LOGIN_EMAIL", "pro@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		Assert.Contains("FATAL [GameStateManager] Purchase request failed.", output);
		Assert.Equal(credits, (int)Server("GET", "/api/users/2/score", null, pro)["user"]["_credits"]);
		Assert.Contains("{nextcam}", output);
	}

	[Fact]
	public void TheTutorialStoreBuysAStarterFishThatGetsItsOwnershipMomentAndName()
	{
		int owned = Server("GET", "/api/users/" + Me + "/owned").AsArray().Count;
		GUITutorialStorePrompt.StartDrawingTutorialStorePrompt();
		Assert.True(Game.RunUntil(() => Game.Shows("buy"), 15));
		EngineHost.QueueClick("buy");
		Assert.True(Game.RunUntil(() => Server("GET", "/api/users/" + Me + "/owned").AsArray().Count == owned + 1, 10));
		JsonNode fish = Server("GET", "/api/users/" + Me + "/owned").AsArray().Last();
		int id = (int)fish["userownedvariantid"];
		// The fly-in reaches the fish and reports the ownership moment to the server.
		Assert.True(Game.RunUntil(() => (string)Server("GET", "/api/users/" + Me + "/owned").AsArray().First(o => (int)o["id"] == id)["ownedMomentAt"] != "0000-00-00 00:00:00", 60));
		UWK.Bridge.Invoke("Global", "UserNamedVariant", "{\"userownedvariantid\":" + id + ",\"name\":\"Bubbles\"}");
		Assert.Equal("Bubbles", DatabaseManager.GetOwnedItemData(id).name);
		Game.RunUntil(() => !DatabaseManager.IsOwnershipMomentActive(), 30);
		// The store shown again sells again.
		GUITutorialStorePrompt.StartDrawingTutorialStorePrompt();
		Assert.True(Game.RunUntil(() => Game.Shows("buy"), 15));
		EngineHost.QueueClick("buy");
		Assert.True(Game.RunUntil(() => Server("GET", "/api/users/" + Me + "/owned").AsArray().Count == owned + 2, 10));
		Game.RunUntil(() => !DatabaseManager.IsOwnershipMomentActive(), 60);
	}

	[Fact]
	public void TheWebStoreAnswersUnpaidAndOnlyItsPaidAnswerOwnsTheFish()
	{
		// The store's paid answer, simulated here: the purchase is booked, then the store page reports it.
		JsonNode bought = Server("POST", "/api/users/" + Me + "/purchases", "{\"variantid\":105,\"count\":2}");
		int points = UserManager.MyUser.points;
		UWK.Bridge.Invoke("Global", "PurchaseCompleted", "{\"variantid\":105,\"ownedvariants\":" + bought.ToJsonString() + "}");
		foreach (JsonNode o in bought.AsArray()) Assert.NotNull(DatabaseManager.GetOwnedItemData((int)o["userownedvariantid"]));
		Assert.True(Game.RunUntil(() => UserManager.MyUser.points >= points + 2 * ScoreDataManager.GetRewardForAction("purchased_fish"), 10));
		UWK.Bridge.Invoke("Global", "UserCreditsUpdated", "77");
		Assert.Equal(77, UserManager.MyUser.credits);
		UserManager.Singleton.GetPoints();
		Game.RunUntil(() => !DatabaseManager.IsOwnershipMomentActive(), 60);
	}

	[Fact]
	public void AGiftFromAnotherPlayerNamesTheSenderAndOKClaimsIt()
	{
		HttpClient pro = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
		Server("POST", "/api/session", "{\"email\":\"pro@example.com\",\"password\":\"ocean\"}", pro);
		JsonNode gift = Server("POST", "/api/users/2/gifts", "{\"touserid\":" + Me + ",\"itemvariantid\":102,\"message\":\"For you\"}", pro);
		MOGiftReceived shown = null;
		Assert.True(Game.RunUntil(() => (shown = UnityEngine.Object.FindObjectsOfType(typeof(MOGiftReceived)).Cast<MOGiftReceived>().FirstOrDefault(m => m.messageLoaded)) != null, 60));
		// The sender is looked up by user id.
		Assert.Equal("Kai sent you a Blue Tang.", typeof(MOGiftReceived).GetField("messageDescription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shown));
		// The message waits behind a first-time guest's prompts; its OK button does this.
		shown.OnClick();
		Assert.True(Game.RunUntil(() => Server("GET", "/api/users/" + Me + "/gifts?claimed=1").AsArray().Any(g => (int)g["id"] == (int)gift["id"]), 10));
		Assert.True(Game.RunUntil(() => DatabaseManager.GetOwnedIDForVariantID(102) > 0, 20));
		Game.RunUntil(() => !DatabaseManager.IsOwnershipMomentActive(), 60);
	}

	[Fact]
	public void PointsFromTheServerRaiseTheLevelWithItsCreditsReward()
	{
		Assert.True(Game.RunUntil(() => !DatabaseManager.IsOwnershipMomentActive(), 120));
		int points = (int)Server("GET", "/api/users/" + Me + "/score")["user"]["points"];
		int level = ScoreDataManager.levels.Cast<Hashtable>().Select(l => (int)l["points"]).First(p => p > points);
		Hashtable next = ScoreDataManager.levels.Cast<Hashtable>().First(l => (int)l["points"] == level);
		// Free starter fish earn points on the server until the next level is reached.
		int fish = (level - points + 9) / ScoreDataManager.GetRewardForAction("purchased_fish");
		Server("POST", "/api/users/" + Me + "/purchases", "{\"variantid\":101,\"count\":" + fish + "}");
		int credits = (int)Server("GET", "/api/users/" + Me + "/score")["user"]["_credits"];
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		TextWriter sync = TextWriter.Synchronized(log);
		Console.SetOut(sync);
		try {
			// A web page reports the points it gave; the client adds them and fetches the real score.
			UWK.Bridge.Invoke("Global", "UserGotPoints", (fish * ScoreDataManager.GetRewardForAction("purchased_fish")).ToString());
			Assert.True(Game.RunUntil(() => UserManager.MyUser.points >= level, 10));
			Assert.Equal(credits, UserManager.MyUser.credits);
			// The level's credits reward is reported with its toast (the toast waits behind a first-time guest's prompts,
			// and behind the ownership moment, about 12 s, that each of the fish gets after the owned-fish poll, every 30 s).
			int reward = (int)((Hashtable)next["rewards"])["credits"];
			Assert.True(Game.RunUntil(() => { lock (sync) return log.ToString().Contains(" / Awarded / " + reward); }, 60 + fish * 15));
			// Points that pass two levels at once pay the credits of both (the toast waits as the first one did).
			int total = UserManager.MyUser.points + UserManager.MyUser.addedPoints;
			Hashtable[] above = ScoreDataManager.levels.Cast<Hashtable>().Where(l => (int)l["points"] > total).Take(2).ToArray();
			int both = above.Sum(l => (int)((Hashtable)l["rewards"])["credits"]);
			UWK.Bridge.Invoke("Global", "UserGotPoints", ((int)above[1]["points"] - total).ToString());
			Assert.True(Game.RunUntil(() => { lock (sync) return log.ToString().Contains(" / Awarded / " + both); }, 60 + fish * 15));
		} finally {
			Console.SetOut(console);
		}
		Game.RunUntil(() => !DatabaseManager.IsOwnershipMomentActive(), 60);
	}

	[Fact]
	public void TheDailyRewardIsOfferedToARegisteredPlayerAndClaimedWithAClick()
	{
		// A registered player past the tutorial: the Player as a child process, logged in, on this game's server.
		JsonNode score = Server("GET", "/api/users/6/score")["user"];
		string output = Game.RunPlayer("waitfor Your daily reward is waiting.\nscreen\nclick NO HOVER\nwait 3\nquit\n", 240, "",
			"BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		Assert.Contains("Label Your daily reward is waiting.", output);
		Assert.Contains("DailyReward / Claimed", output);
		Assert.Equal((int)score["points"] + ScoreDataManager.GetRewardForAction("daily_reward"), (int)Server("GET", "/api/users/6/score")["user"]["points"]);
	}
}
