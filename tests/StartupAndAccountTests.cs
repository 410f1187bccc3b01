/*
 * Checks start-up, connection and account flows against the game that the "Game" xUnit collection
 * keeps running, so these tests run one after another on the same singletons and static managers.
 * Most tests call the managers directly and read their fields. Some reach non-public members by
 * reflection. Others launch the built Player through Game.RunPlayer with a script of typed
 * commands and search its log. Tests that set process environment variables clear them again so
 * that later tests in the same process do not see them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Reflection;
using CalraTia;
using UnityEngine;
using Xunit;

// Start-up, connection, version check, remote settings, accounts, web panels, settings and quit.
[Collection("Game")]
public class StartupAndAccountTests
{
	/// <summary>
	/// Reads the singleton's non-public versionCheckSucceeded field by reflection; if that field is
	/// renamed, GetField returns null and the call throws NullReferenceException.
	/// </summary>
	static bool VersionCheckSucceeded()
	{
		return (bool)typeof(NetworkManager).GetField("versionCheckSucceeded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NetworkManager.Singleton);
	}

	[Fact]
	public void StartUpReadsSettingsAndKeepsTheClientToken()
	{
		// The API base points at the local server on the fixture's port, so every later request in
		// the collection goes there.
		Assert.Equal("http://127.0.0.1:" + GameFixture.Port, NetworkManager.apiBaseURL);
		Assert.Equal(RuntimeID.ClientToken, PlayerPrefs.GetString("ClientToken"));
		// UserString must split into exactly three parts on '-', e.g. "a-b-c" gives 3.
		Assert.Equal(3, RuntimeID.UserString.Split('-').Length);

		// The variable is set on the whole process; it is removed again at the end of the test.
		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", "Yes");
		Assert.True(StartupObject.SetBooleanFromEnvironment("BLU_TEST_FLAG", "test", false));
		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", "0");
		// The value "0" turns the result false even though the default passed in is true.
		Assert.False(StartupObject.SetBooleanFromEnvironment("BLU_TEST_FLAG", "test", true));
		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", "maybe");
		// With a default of true, an unrecognised value such as "maybe" still comes back true.
		Assert.True(StartupObject.SetBooleanFromEnvironment("BLU_TEST_FLAG", "test", true));
		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", null);
		// Setting the variable to null removes it, so the string helper falls back to the default
		// it was given.
		Assert.Equal("kept", StartupObject.SetStringFromEnvironment("BLU_TEST_FLAG", "test", "kept"));
	}

	[Fact]
	public void ConnectLoadsTheIndexAndSyncsTheServerTime()
	{
		Assert.True(NetworkManager.Singleton.APILoaded());
		Assert.True(StartupObject.HaveEstabledServerTime);
		// Both clocks are on the same machine, so the synchronised server time must be within 5 s
		// of local UTC either way.
		Assert.InRange((StartupObject.ServerTime - DateTime.UtcNow).TotalSeconds, -5, 5);
		// A template of the index filled with the own user and the values given.
		Hashtable insert = new Hashtable();
		insert.Add("ownedvariantid", "7");
		// The "user" section's "ownedVariant" template is filled with the own user ID and the
		// insert table's ownedvariantid; e.g. 7 gives ".../owned/7".
		Assert.Equal(NetworkManager.apiBaseURL + "/api/users/" + UserManager.MyUser.userID + "/owned/7", NetworkManager.GetAPIURL("user", "ownedVariant", null, insert));
		// An entry missing from the index gives null, not an exception.
		Assert.Null(NetworkManager.GetAPIURL("noSuchEntry"));
	}

	[Fact]
	public void RequiredUpdateHaltsTheDiveInAndTheOthersGoOn()
	{
		// With BLU_UPGRADE_CHECK at "0", the flag is already set when the call returns, because it
		// is asserted with no run of game time.
		Environment.SetEnvironmentVariable("BLU_UPGRADE_CHECK", "0");
		NetworkManager.Singleton.GetMyVersionCheck();
		// Cleared before the assertions so that the second check below, and later tests, go to the
		// server.
		Environment.SetEnvironmentVariable("BLU_UPGRADE_CHECK", null);
		Assert.True(VersionCheckSucceeded());

		// A required update clears the flag, an optional one sets it, and a null result clears it
		// again.
		NetworkManager.Singleton.VersionCheckResultChanged(new VersionCheckResult { updateType = UpdateType.Required });
		Assert.False(VersionCheckSucceeded());
		NetworkManager.Singleton.VersionCheckResultChanged(new VersionCheckResult { updateType = UpdateType.Optional });
		Assert.True(VersionCheckSucceeded());
		NetworkManager.Singleton.VersionCheckResultChanged(null);
		Assert.False(VersionCheckSucceeded());

		// The real check answers asynchronously, so the flag is awaited for up to 10 s, and no
		// update message may show.
		NetworkManager.Singleton.GetMyVersionCheck();
		Assert.True(Game.RunUntil(() => VersionCheckSucceeded(), 10));
		Assert.False(GUIStateManager.isUpdateMessageVisible);
	}

	[Fact]
	public void RemoteSettingsReachTheirConsumers()
	{
		Assert.True(ClientSettingsDataManager.inited);
		// The notifications section's value is converted with LoadAsInt and must be 45.
		Assert.Equal(45, ClientSettingsDataManager.Notifications()["pollingTimeoutSeconds"].LoadAsInt());
		Assert.False(ClientSettingsDataManager.JSEval("DrawHelpMessage"));
		// JSEval answers false both for a switch that is set false and for a name that does not
		// exist.
		Assert.False(ClientSettingsDataManager.JSEval("NoSuchSwitch"));
		Hashtable sim = (Hashtable)ClientSettingsDataManager.settings["sim"];
		Assert.Equal(1f, sim["updateTime"].LoadAsFloat());
	}

	[Fact]
	public void AWrongPasswordShowsTheServersError()
	{
		// On failure, the assertion message lists the kind, text and style of every control drawn,
		// for diagnosis.
		Assert.True(Game.RunUntil(() => EngineHost.LastGui.Any(g => g.kind == "PasswordField"), 10), string.Join("\n", EngineHost.LastGui.Select(g => g.kind + " " + g.text + " " + g.style)));
		EngineHost.QueueType("email", "diver@example.com");
		EngineHost.QueueType("password", "wrong");
		// The 0.2 s run lets the queued text reach the fields before the login click is queued.
		Game.Run(0.2f);
		EngineHost.QueueClick("login");
		Assert.True(Game.RunUntil(() => Game.Shows("The e-mail or password is not right."), 10));
		EngineHost.QueueClick("ok");
		Game.Run(0.3f);
		// After the error is dismissed with OK, the player is still a guest.
		Assert.True(UserManager.MyUser.isGuest);
	}

	// A new player signs up from the log-in panel (an empty field is refused there); the sign-up
	// page's form makes the account (a second one with that e-mail is refused) and hands it to
	// SignedUp; the game takes it and the member tutorial starts where the guest's prompt ends.
	[Fact]
	public void ANewPlayerSignsUpFromTheLogInPanel()
	{
		// Six hex digits of a new GUID make the e-mail unique, so the first post cannot hit the
		// duplicate refusal on a server that earlier runs have used.
		string email = "wrasse" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
		HttpClient page = new HttpClient();
		// Posts the sign-up form straight to the server's page over HTTP, outside the game;
		// .Result blocks until the reply arrives.
		Func<HttpResponseMessage> signUp = () => page.PostAsync("http://127.0.0.1:" + GameFixture.Port + "/web/panels/signup",
			new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = email, ["password"] = "kelp", ["nickname"] = "Wrasse" })).Result;
		// The first reply's body is the new account's JSON; the script later hands it to SignedUp,
		// and its userid is checked in the log.
		string user = signUp().Content.ReadAsStringAsync().Result;
		HttpResponseMessage again = signUp();
		// The second post with the same e-mail must answer 409 with a "content" member in its
		// JSON.
		Assert.Equal(409, (int)again.StatusCode);
		Assert.NotNull(JsonNode.Parse(again.Content.ReadAsStringAsync().Result)["content"]);
		// The guest's first dive-in prompt draws fields 1 and 2; the log-in panel's are 3 and 4.
		string output = Game.RunPlayer("waitfor login\npage Global UserRequestedLogin\nwaitfor signup\nclick signup\nwaitfor ok\nscreen\nclick ok\nwait 2\n" +
			"type #3 " + email + "\ntype #4 kelp\nwait 1\nclick signup\nwait 3\nscreen\npage SignupPanel SignedUp " + user + "\nwaitfor nothanks\nquit\n", 400);
		// The sign-up click made before anything is typed must log the invalid-data label.
		Assert.Contains("Label Signup Data Invalid", output);
		Assert.Contains("[web view SignupPanel:", output);
		Assert.Contains("UpdateUserData / " + JsonNode.Parse(user)["userid"] + " / Wrasse", output);
		Assert.Contains("EmailLogin / LoginSuccess", output);
		Assert.Contains("Registered - Start", output);
		Assert.DoesNotContain("No such panel", output);
	}

	// The profile panel's second text has no control name: typed by its order among the fields
	// drawn, both texts unlock "next", whose PUT stores them on the player's account.
	[Fact]
	public void BothProfileTextsAreTypedAndStored()
	{
		GUIUpdateUserInfoPanel.StartDrawingUserPanel();
		Assert.True(Game.RunUntil(() => EngineHost.LastGui.Count(g => g.kind == "TextArea") == 2, 10));
		// The bio's number is its 1-based position among the fields and text areas drawn; e.g.
		// [TextField, PasswordField, TextArea, TextArea] gives FindIndex 2, so bio is 3 and the
		// second text is #4.
		int bio = EngineHost.LastGui.Where(g => g.kind.EndsWith("Field") || g.kind == "TextArea").ToList().FindIndex(g => g.kind == "TextArea") + 1;
		EngineHost.QueueType("#" + bio, "Reef diver");
		EngineHost.QueueType("#" + (bio + 1), "It feeds us all");
		Assert.True(Game.RunUntil(() => Game.Shows("next"), 10));
		EngineHost.QueueClick("next");
		HttpClient http = new HttpClient();
		string url = "http://127.0.0.1:" + GameFixture.Port + "/api/users/" + UserManager.MyUser.userID;
		// Each poll runs 0.2 s of game time so that the PUT can go out, then reads the account
		// from the server until both texts are stored, for up to 20 s.
		Assert.True(Game.RunUntil(() => {
			Game.Run(0.2f);
			JsonNode me = JsonNode.Parse(http.GetStringAsync(url).Result);
			return (string)me["blurb"] == "Reef diver" && (string)me["love_ocean_blurb"] == "It feeds us all";
		}, 20));
	}

	[Fact]
	public void WebPanelsOpenOneAtATime()
	{
		Assert.True(Game.RunUntil(() => PanelManager.PanelsAreReady(), 10));
		// The store opens inside the Global panel through a script call on it.
		GUIStateManager.OpenStore();
		Assert.True(PanelManager.IsVisible("Global"));
		Assert.Contains("panel.bluStore();", PanelManager.GetPanel("Global").view.View.Scripts);
		GUIStateManager.OpenUtility();
		Assert.True(PanelManager.IsVisible("Utility"));
		// Opening Utility hides Global; opening the FAQ, which reuses Global, hides Utility in
		// turn.
		Assert.False(PanelManager.IsVisible("Global"));
		GUIStateManager.OpenFAQ();
		Assert.Contains("panel.faq();", PanelManager.GetPanel("Global").view.View.Scripts);
		Assert.False(PanelManager.IsVisible("Utility"));
		// Shown while it reloads, a panel stays active once the load has finished.
		PanelManager.GetPanel("Utility").Load();
		GUIStateManager.OpenUtility();
		Assert.True(Game.RunUntil(() => PanelManager.GetPanel("Utility").Loaded, 5));
		Assert.True(PanelManager.GetPanel("Utility").view.View.Active);
		GUIStateManager.CloseWebkitView();
		Assert.False(PanelManager.PanelIsVisible());
	}

	[Fact]
	public void F5EndsThroughFatalAndContinueCarriesOn()
	{
		// F5 ends through Fatal; set to Continue, its message closes with OK and the game goes on.
		GameStateManager.SetErrorResolutionType(ErrorResolutionType.Continue);
		EngineHost.PressKey(KeyCode.F5);
		Assert.True(Game.RunUntil(() => Game.Shows("Abort triggered by F5"), 5));
		Assert.False(Game.Shows("Quit"));
		EngineHost.QueueClick("OK");
		Game.Run(0.2f);
		Assert.False(Game.Shows("Abort triggered by F5"));
		Assert.False(StartupObject.singleton.isExiting);
	}

	[Fact]
	public void TheCommandLineQuitsAndReportsTheLaunchType()
	{
		// An empty script with "-screensaver -quit": the log must report the screensaver launch
		// type, and the game must quit before the first dive-in.
		string log = Game.RunPlayer("", 90, "-screensaver -quit");
		Assert.Contains("LaunchType / Screensaver / WIN", log);
		Assert.DoesNotContain("First dive-in", log);
	}

	[Fact]
	public void ARequiredUpdateHaltsThePlayerUntilItQuits()
	{
		// The BLU_VERSION_GROUP pair is passed as an environment variable; with "beta" the log
		// must show a required update, the halted dive-in and a Quit button that exits the game.
		string log = Game.RunPlayer("waitfor Quit\nscreen\nclick Quit\nwait 3\n", 180, "", "BLU_VERSION_GROUP", "beta");
		Assert.Contains("Update Type: Required", log);
		Assert.Contains("Dive in now halts", log);
		Assert.DoesNotContain("First dive-in", log);
		Assert.Contains("[screen] Button Quit", log);
		Assert.Contains("DiveOut", log);
		Assert.Contains("is quiting now", log);
	}
}
