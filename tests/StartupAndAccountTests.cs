using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using CalraTia;
using HTTP;
using UnityEngine;
using Xunit;

// Start-up, connection, version check, remote settings, accounts, web panels, settings and quit.
[Collection("Game")]
public class StartupAndAccountTests
{
	static bool VersionCheckSucceeded()
	{
		return (bool)typeof(NetworkManager).GetField("versionCheckSucceeded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NetworkManager.Singleton);
	}

	[Fact]
	public void StartUpReadsSettingsAndKeepsTheClientToken()
	{
		Assert.Equal("http://127.0.0.1:" + GameFixture.Port, NetworkManager.apiBaseURL);
		Assert.Equal(RuntimeID.ClientToken, PlayerPrefs.GetString("ClientToken"));
		Assert.Equal(3, RuntimeID.UserString.Split('-').Length);

		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", "Yes");
		Assert.True(StartupObject.SetBooleanFromEnvironment("BLU_TEST_FLAG", "test", false));
		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", "0");
		Assert.False(StartupObject.SetBooleanFromEnvironment("BLU_TEST_FLAG", "test", true));
		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", "maybe");
		Assert.True(StartupObject.SetBooleanFromEnvironment("BLU_TEST_FLAG", "test", true));
		Environment.SetEnvironmentVariable("BLU_TEST_FLAG", null);
		Assert.Equal("kept", StartupObject.SetStringFromEnvironment("BLU_TEST_FLAG", "test", "kept"));
	}

	[Fact]
	public void ConnectLoadsTheIndexAndSyncsTheServerTime()
	{
		Assert.True(NetworkManager.Singleton.APILoaded());
		Assert.True(StartupObject.HaveEstabledServerTime);
		Assert.InRange((StartupObject.ServerTime - DateTime.UtcNow).TotalSeconds, -5, 5);
		// A template of the index filled with the own user and the values given.
		Hashtable insert = new Hashtable();
		insert.Add("ownedvariantid", "7");
		Assert.Equal(NetworkManager.apiBaseURL + "/api/users/" + UserManager.MyUser.userID + "/owned/7", NetworkManager.GetAPIURL("user", "ownedVariant", null, insert));
		Assert.Null(NetworkManager.GetAPIURL("noSuchEntry"));
	}

	[Fact]
	public void RequiredUpdateHaltsTheDiveInAndTheOthersGoOn()
	{
		Environment.SetEnvironmentVariable("BLU_UPGRADE_CHECK", "0");
		NetworkManager.Singleton.GetMyVersionCheck();
		Environment.SetEnvironmentVariable("BLU_UPGRADE_CHECK", null);
		Assert.True(VersionCheckSucceeded());

		NetworkManager.Singleton.VersionCheckResultChanged(new VersionCheckResult { updateType = UpdateType.Required });
		Assert.False(VersionCheckSucceeded());
		NetworkManager.Singleton.VersionCheckResultChanged(new VersionCheckResult { updateType = UpdateType.Optional });
		Assert.True(VersionCheckSucceeded());
		NetworkManager.Singleton.VersionCheckResultChanged(null);
		Assert.False(VersionCheckSucceeded());

		NetworkManager.Singleton.GetMyVersionCheck();
		Assert.True(Game.RunUntil(() => VersionCheckSucceeded(), 10));
		Assert.False(GUIStateManager.isUpdateMessageVisible);
	}

	[Fact]
	public void RemoteSettingsReachTheirConsumers()
	{
		Assert.True(ClientSettingsDataManager.inited);
		Assert.Equal(45, ClientSettingsDataManager.Notifications()["pollingTimeoutSeconds"].LoadAsInt());
		Assert.False(ClientSettingsDataManager.JSEval("DrawHelpMessage"));
		Assert.False(ClientSettingsDataManager.JSEval("NoSuchSwitch"));
		Hashtable sim = (Hashtable)ClientSettingsDataManager.settings["sim"];
		Assert.Equal(1f, sim["updateTime"].LoadAsFloat());
	}

	[Fact]
	public void AWrongPasswordShowsTheServersError()
	{
		Assert.True(Game.RunUntil(() => EngineHost.LastGui.Any(g => g.kind == "PasswordField"), 10), string.Join("\n", EngineHost.LastGui.Select(g => g.kind + " " + g.text + " " + g.style)));
		EngineHost.QueueType("email", "diver@example.com");
		EngineHost.QueueType("password", "wrong");
		Game.Run(0.2f);
		EngineHost.QueueClick("login");
		Assert.True(Game.RunUntil(() => Game.Shows("The e-mail or password is not right."), 10));
		EngineHost.QueueClick("ok");
		Game.Run(0.3f);
		Assert.True(UserManager.MyUser.isGuest);
	}

	[Fact]
	public void WebPanelsOpenOneAtATime()
	{
		Assert.True(Game.RunUntil(() => PanelManager.PanelsAreReady(), 10));
		GUIStateManager.OpenStore();
		Assert.True(PanelManager.IsVisible("Global"));
		Assert.Contains("panel.bluStore();", PanelManager.GetPanel("Global").view.View.Scripts);
		GUIStateManager.OpenUtility();
		Assert.True(PanelManager.IsVisible("Utility"));
		Assert.False(PanelManager.IsVisible("Global"));
		GUIStateManager.OpenFAQ();
		Assert.Contains("panel.faq();", PanelManager.GetPanel("Global").view.View.Scripts);
		Assert.False(PanelManager.IsVisible("Utility"));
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
		string log = Game.RunPlayer("", 90, "-screensaver -quit");
		Assert.Contains("LaunchType / Screensaver / WIN", log);
		Assert.DoesNotContain("First dive-in", log);
	}

	[Fact]
	public void ARequiredUpdateHaltsThePlayerUntilItQuits()
	{
		string log = Game.RunPlayer("waitfor Quit\nscreen\nclick Quit\nwait 3\n", 180, "", "BLU_VERSION_GROUP", "beta");
		Assert.Contains("Update Type: Required", log);
		Assert.Contains("Dive in now halts", log);
		Assert.DoesNotContain("First dive-in", log);
		Assert.Contains("[screen] Button Quit", log);
		Assert.Contains("DiveOut", log);
		Assert.Contains("is quiting now", log);
	}
}
