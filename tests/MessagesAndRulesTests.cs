using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Missions and messages, side messages, event-stream notices, world rules, and the GUI-framework
// rules they rest on.
[Collection("Game")]
public class MessagesAndRulesTests
{
	// Logs a client in as the account with this e-mail; its requests then carry that account's session.
	internal static HttpClient LoggedIn(string email)
	{
		HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new System.Uri("http://127.0.0.1:" + GameFixture.Port) };
		client.PostAsync("/api/session", new StringContent("{\"email\":\"" + email + "\",\"password\":\"ocean\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
		return client;
	}

	// Two gifts wait for a registered player; the poll shows one, OK claims it, then the next is shown and claimed.
	[Fact]
	public void ASecondGiftIsShownAndClaimedAfterTheFirst()
	{
		HttpClient kiosk = LoggedIn("kiosk@example.com"), pro = LoggedIn("pro@example.com");
		int[] sent = new[] { 112, 105 }.Select(v => (int)JsonNode.Parse(pro.PostAsync("/api/users/2/gifts",
			new StringContent("{\"touserid\":6,\"itemvariantid\":" + v + "}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result)["id"]).ToArray();
		Game.RunPlayer("waitfor ok\nwait 2\nclick ok\nwait 5\nwaitfor ok\nwait 2\nclick ok\nwait 5\nquit\n",
			400, "", "BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		JsonArray claimed = JsonNode.Parse(kiosk.GetStringAsync("/api/users/6/gifts?claimed=1").Result).AsArray();
		Assert.All(sent, id => Assert.Contains(claimed, g => (int)g["id"] == id));
	}

	// A prompt drawn through GUIMasterManager.Render shows, owns its click area while it shows, and
	// both are gone after its stop.
	[Fact]
	public void HelpMessageShowsThroughRenderAndOwnsItsClickAreaUntilStopped()
	{
		GUIHelpMessage help = GUIHelpMessage.Singleton;
		help.titleTxt = "Click a fish!";
		help.bgWidth = 200;
		help.bgHeight = 60;
		GUIHelpMessage.StartDrawingHelpMessage();
		Game.Run(0.2f);
		Assert.True(Game.Shows("Click a fish!"));
		Rect area = EngineHost.LastGui.First(g => g.text == "Click a fish!").rect;
		Vector2 inside = new Vector2(area.x + 10, area.y + 10);
		Assert.False(AgentInteractionManager.Singleton.clickValidator.IsValidClick(inside));
		Assert.True(AgentInteractionManager.Singleton.clickValidator.IsValidClick(new Vector2(area.x - 5, area.y - 5)));

		GUIHelpMessage.StopDrawingHelpMessage();
		Game.Run(0.5f);
		Assert.False(Game.Shows("Click a fish!"));
		Assert.True(AgentInteractionManager.Singleton.clickValidator.IsValidClick(inside));
	}

	[Fact]
	public void FaderAlphaRisesAndFallsOverFixedUpdatesAndReportsEachEndOnce()
	{
		int fadedIn = 0, fadedOut = 0;
		GUIFader fader = new GUIFader { alpha = 0f, fadeInTime = 1f };
		fader.FadedIn = () => fadedIn++;
		fader.FadedOut = () => fadedOut++;
		for (int i = 0; i < 5; i++) { EngineHost.Tick(1f / 30f); fader.FixedUpdate(); }
		Assert.InRange(fader.alpha, 0.01f, 0.99f);
		// A fade-out asked for during a fade-in waits for it to finish.
		fader.fadeOutTime = 0.5f;
		for (int i = 0; i < 300 && fadedIn == 0; i++) { EngineHost.Tick(1f / 30f); fader.FixedUpdate(); }
		Assert.Equal(1f, fader.alpha);
		for (int i = 0; i < 300 && fadedOut == 0; i++) { EngineHost.Tick(1f / 30f); fader.FixedUpdate(); }
		for (int i = 0; i < 5; i++) fader.FixedUpdate();
		Assert.Equal(0f, fader.alpha);
		Assert.Equal(1, fadedIn);
		Assert.Equal(1, fadedOut);
	}

	[Fact]
	public void CameraFadeRunsItsCallbackOnceWithItsArgument()
	{
		System.Collections.Generic.List<object> calls = new System.Collections.Generic.List<object>();
		GUIMasterManager.StartCameraFadeToBlack(0.5f, arg => calls.Add(arg), "whale");
		Game.Run(0.1f);
		Assert.True(GUIMasterManager.IsCameraFadeActive());
		Game.RunUntil(() => calls.Count > 0, 10);
		Game.Run(0.5f);
		Assert.Equal(new object[] { "whale" }, calls);
		GUIMasterManager.StartCameraFadeFromBlack(0.1f);
		Game.Run(0.5f);
		Assert.False(GUIMasterManager.IsCameraFadeActive());
	}

	// A mission from the server shows as a centred message, once when asked for twice in a frame,
	// fades out on a click, runs its callback and is completed, so it is not shown again.
	[Fact]
	public void TextMessageShowsFadesOutOnClickAndIsCompleted()
	{
		using HudShown hud = new HudShown();
		bool called = false;
		Assert.True(Game.RunUntil(() => !MessageManager.Singleton.messagesLoading && MessageDisplayManager.currentUserMessageObject == null, 30));
		MessageManager.TextMessageGeneric("whalehabitat", () => called = true);
		MessageManager.TextMessageGeneric("whalehabitat", null);
		Assert.True(Game.RunUntil(() => Game.Shows("Whale waters"), 20));
		Assert.Single(Object.FindObjectsOfType(typeof(MessageObjectBase)).Cast<MessageObjectBase>(), m => m.MessageInfo.ID == 21);
		Assert.True(Game.Shows("Welcome to Big Blu's waters."));
		EngineHost.QueueClick("NO HOVER");
		Assert.True(Game.RunUntil(() => !Game.Shows("Whale waters") && MessageDisplayManager.currentUserMessageObject == null, 10));
		Assert.True(called);
		Assert.False(MessageManager.IsMessageCurrent(21));
		MessageManager.TextMessageGeneric("whalehabitat", null);
		Game.Run(1.5f);
		Assert.False(Game.Shows("Whale waters"));
	}

	// World Ocean Day, forced as WaldoManager's trigger does: the scene's rule object unlocks the
	// whale habitat locally and shows the World Ocean Day message.
	[Fact]
	public void WorldOceanDayUnlocksTheWhaleHabitatAndShowsItsMessage()
	{
		using HudShown hud = new HudShown();
		Assert.NotNull(Object.FindObjectOfType(typeof(WMWorldOceanDay)));
		float owned = GUITravelWidget.singleton.spheresOwned;
		WaldoManager.ForceTriggerWorldOceanDay();
		Assert.True(Game.RunUntil(() => Game.Shows("World Ocean Day"), 20));
		Assert.Equal(owned + 1, GUITravelWidget.singleton.spheresOwned);
		EngineHost.QueueClick("close");
		Assert.True(Game.RunUntil(() => MessageDisplayManager.currentUserMessageObject == null, 10));
		GUITravelWidget.LocalLockSphere(15);
	}

	// A species the user has not clicked (tagged) swimming in brings up the new-variant notice, and
	// a click on it follows that species; a species already clicked brings none.
	[Fact]
	public void UnclickedSpeciesEnteringShowsTheNewVariantNoticeAndItsClickFollowsIt()
	{
		const string notice = "A fish you have not clicked-on has entered the Sphere! Click here to find it!";
		Assert.True(Game.RunUntil(() => EventStreamManager.isEventStreamStarted && EventStreamManager.isNewVariantEventOpen && EventStreamManager.GetEventStreamArrayCount() == 0
			&& !MessageManager.Singleton.messagesLoading && SimInstance.Instance.critters.Count > 0, 30));
		using HudShown hud = new HudShown();
		UserManager.MyUser.taggedVariantIDs.Add(101);
		SimInstance.Instance.AddCrittersToPopulation(null, 1, 101);
		Game.Run(1f);
		UserManager.MyUser.taggedVariantIDs.Remove(101);
		Assert.False(Game.Shows(notice));
		UserManager.MyUser.taggedVariantIDs.Remove(103);
		SimInstance.Instance.AddCrittersToPopulation(null, 1, 103);
		Assert.True(Game.RunUntil(() => Game.Shows(notice), 10));
		EngineHost.QueueClick("eventStreamButton");
		Assert.True(Game.RunUntil(() => CameraManager.currentTarget != null && CameraManager.currentTarget.name.StartsWith("Critter 103"), 5));
		Assert.True(Game.RunUntil(() => EventStreamManager.GetEventStreamArrayCount() == 0, 20));
	}

	// A guest who closes the log-in panel gets the guest tutorial: the store prompt, the new fish's
	// ownership moment, then the register prompt, whose "no thanks" ends the tutorial for good.
	[Fact]
	public void AGuestClosingTheLogInPanelWalksTheGuestTutorialToItsEnd()
	{
		Assert.True(Game.RunUntil(() => !MessageManager.Singleton.messagesLoading && MessageManager.IsGuestTutorialAvailable(), 30));
		UWK.Bridge.Invoke("Global", "UserRequestedLogin");
		Assert.True(Game.RunUntil(() => Game.Shows("Log in"), 10));
		EngineHost.QueueClick("close");
		Assert.True(Game.RunUntil(() => Game.Shows("buy") || Game.Shows("nothanks"), 20));
		Assert.True(GUIStateManager.isTutorialActive);
		if (Game.Shows("buy")) EngineHost.QueueClick("buy");
		Assert.True(Game.RunUntil(() => Game.Shows("nothanks"), 60));
		Assert.True(DatabaseManager.ownedItems.Count > 0);
		EngineHost.QueueClick("nothanks");
		Assert.True(Game.RunUntil(() => !GUIStateManager.isTutorialActive && !MessageManager.IsGuestTutorialAvailable(), 20));
		Game.Run(3f);
		Assert.False(Game.Shows("nothanks"));
		MessageManager.StartGuestTutorial();
		Game.Run(1f);
		Assert.False(GUIStateManager.isTutorialActive);
	}

	// Another player following this one reaches it through the notification poll as a side
	// message whose click opens the notifications page; with batching on, several arrive as one notice.
	[Fact]
	public void PolledUserNotificationsShowAtTheSideAndBatchIntoOneNotice()
	{
		// Once the guest intro's log-in prompt is up, the intro no longer holds the HUD back anew.
		Assert.True(Game.RunUntil(() => Game.Shows("login"), 30));
		using HudShown hud = new HudShown();
		Assert.True(Game.RunUntil(() => !Game.Shows("notificationBorder1"), 120));
		HttpClient pro = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
		Send(pro, HttpMethod.Post, "/api/session", "{\"email\":\"pro@example.com\",\"password\":\"ocean\"}");
		string follow = "/api/users/2/connections/" + UserManager.MyUser.userID;
		Send(pro, HttpMethod.Delete, follow);
		Send(pro, HttpMethod.Post, follow);
		// A new-species notice on screen would take the click first. The poll comes every 45 s.
		Assert.True(Game.RunUntil(() => Game.Shows("Kai now follows you.") && !Game.Shows("eventStreamButton"), 120));
		EngineHost.QueueClick("NO HOVER");
		Assert.True(Game.RunUntil(() => !Game.Shows("Kai now follows you."), 10));
		Assert.Contains(Object.FindObjectsOfType(typeof(UWKView)).Cast<UWKView>(), v => v.Scripts.Contains("panel.showNotification()"));
		Hashtable settings = ClientSettingsDataManager.Notifications();
		settings["batchUserNotifications"] = true;
		try {
			for (int i = 0; i < 2; i++) { Send(pro, HttpMethod.Delete, follow); Send(pro, HttpMethod.Post, follow); }
			Assert.True(Game.RunUntil(() => Game.Shows("You have new notifications"), 120));
			Assert.False(Game.Shows("Kai now follows you."));
		} finally {
			settings["batchUserNotifications"] = false;
		}
	}

	// A notice already waiting at the start (an invite accepted) shows at the side once the diver,
	// past the tutorial, has dived in, with no error.
	[Fact]
	public void ANotificationWaitingAtTheStartShowsWithoutAnError()
	{
		HttpClient kiosk = LoggedIn("kiosk@example.com");
		Send(kiosk, HttpMethod.Post, "/api/users/6/invites", "{\"toemail\":\"diver@example.com\"}");
		LoggedIn("diver@example.com");
		string output = Game.RunPlayer("waitfor Marina accepted your invite. A reward is waiting for you!\nscreen\n", 200, "",
			"BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		Assert.Contains("Label Marina accepted your invite. A reward is waiting for you!", output);
		Assert.DoesNotContain("FATAL", output);
	}

	internal static void Send(HttpClient client, HttpMethod method, string path, string json = null)
	{
		HttpRequestMessage m = new HttpRequestMessage(method, "http://127.0.0.1:" + GameFixture.Port + path);
		if (json != null) m.Content = new StringContent(json, Encoding.UTF8, "application/json");
		Assert.True(client.SendAsync(m).Result.IsSuccessStatusCode);
	}

	// The pop-ups of NotificationManager come with their events: the first tag of a limited-edition
	// species (not a second one) and points earned.
	[Fact]
	public void TaggingALimitedEditionFishAndEarningPointsCreateTheirPopUps()
	{
		Assert.True(Game.RunUntil(() => SimInstance.Instance.critters.Count > 0, 30));
		System.Func<string, int> popUps = title => Object.FindObjectsOfType(typeof(NotificationObject)).Cast<NotificationObject>().Count(n => n.titleText == title);
		UserManager.MyUser.taggedVariantIDs.Remove(110);
		SimInstance.Instance.AddCrittersToPopulation(null, 1, 110);
		Assert.True(Game.RunUntil(() => {
			CameraManager.AutoSwitchToFollowVariant(110);
			GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTarget();
			return UserManager.MyUser.taggedVariantIDs.Contains(110);
		}, 30));
		Assert.True(Game.RunUntil(() => popUps("Congratulations!") == 1, 10));
		UserManager.Singleton.TagVariantID(110);
		Game.Run(1f);
		Assert.Equal(1, popUps("Congratulations!"));
		GUIStateManager.CloseInfoPanel();
		UWK.Bridge.Invoke("Global", "UserGotPoints", "7");
		Assert.True(Game.RunUntil(() => popUps("+7") == 1, 10));
	}

	// The guest intro holds the HUD (and the messages drawn in it) back while it runs; these tests
	// look at the HUD as it is once the intro is over, and put the intro's hold back after.
	sealed class HudShown : System.IDisposable
	{
		readonly bool tutorial = GUIStateManager.isTutorialActive, firstTime = UserManager.firstTimeGuest;
		public HudShown() { GUIStateManager.isTutorialActive = false; UserManager.firstTimeGuest = false; }
		public void Dispose() { GUIStateManager.isTutorialActive = tutorial; UserManager.firstTimeGuest = firstTime; }
	}
}
