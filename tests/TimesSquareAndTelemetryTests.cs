/*
 * Tests the show mode and its credits, the network status dot, telemetry sent to the server's
 * track endpoint, the debug key unlock and the launch options. Tests that need a fresh start run
 * the built Player with name/value environment pairs and match patterns in its log. The others
 * drive the shared game through bridge calls, static events and non-public members reached by
 * reflection. A test that changes static state, such as the current experience, an API index entry
 * or an event handler, puts it back before it returns.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Times Square show and credits, network monitor, telemetry, debug aids, web-player hand-off and the
// notification test screen.
[Collection("Game")]
public class TimesSquareAndTelemetryTests
{
	// Runs the built Player in a folder of its own with these settings and typed commands; answers its output.
	static string Track()
	{
		// Fetches everything the server has recorded at its track endpoint as one string, blocking
		// on .Result.
		return new HttpClient().GetStringAsync("http://127.0.0.1:" + GameFixture.Port + "/api/track").Result;
	}

	[Fact]
	public void TimesSquareShowRegistersStartsItsScheduleAndDrawsTheCountdown()
	{
		// RunPlayer takes the script, a 300 s limit, an empty command line, then environment
		// variable name/value pairs.
		string output = Game.RunPlayer("waitfor txt-countdown-website\nwaitfor txt-activityfeed-sim-TS\nscreen\nkey Tab\nwait 1\nscreen\nquit\n", 300, "",
			"BLU_TIMES_SQUARE", "1", "BLU_TS_DO_COUNTDOWN", "1", "BLU_EXPERIENCE_WEBSITE_TEXT", "reef.example/ts",
			"BLU_FORCE_LOGIN_EMAIL", "diver@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		Assert.Contains("Using hardwired starting sphere (6)", output);
		// The registering PUT may use any port and experience ID, but must answer 200.
		Assert.Matches(@"HTTP PUT http://127\.0\.0\.1:\d+/api/shared-experience/\d+ -> 200", output);
		Assert.Contains("FEED FILTER DATA BlockFakeEvent = 0", output);
		Assert.Contains("critters/golden-manta.unity3d", output);
		Assert.DoesNotContain("FATAL", output);
		Assert.Contains("[screen] Label reef.example/ts {txt-countdown-website}", output);
		// The big countdown must read 4 minutes and 00 to 59 seconds, e.g. "4:37".
		Assert.Matches(new Regex(@"\[screen\] Label 4:[0-5]\d \{txt-countdown-big\}"), output);
		Assert.Matches(@"\[screen\] Label .+ \{txt-activityfeed-[a-z-]+-TS\}", output);
	}

	// The README's kiosk start: the countdown bar, the ticker above it and the feed's rows are drawn
	// on the screen.
	[Fact]
	public void TheKioskDrawsTheCountdownTickerAndFeedOnTheScreen()
	{
		// Ten screen dumps 3 s apart, so a label drawn at any time in about 30 s can match.
		string output = Game.RunPlayer("waitfor txt-countdown-big\n" + string.Concat(System.Linq.Enumerable.Repeat("screen\nwait 3\n", 10)) + "quit\n", 240, "",
			"BLU_TIMES_SQUARE", "1", "BLU_TS_DO_COUNTDOWN", "1", "BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		// Coordinates are parsed with the invariant culture, so "12.5" reads the same under any
		// locale.
		Func<Group, float> f = g => float.Parse(g.Value, System.Globalization.CultureInfo.InvariantCulture);
		// A label counts as on screen if it overlaps the 1024-pixel width, has a positive height
		// and ends at most 768 down; e.g. x -10 with width 50 passes, but y 700 with height 80
		// fails (780). The style is put into the regex, so a pattern may be passed.
		Func<string, bool> onScreen = style => Regex.Matches(output, @"\[screen\] Label .+ \{" + style + @"\} @\(x:(-?[\d.]+), y:([\d.]+), width:([\d.]+), height:([\d.]+)\)")
			.Any(m => f(m.Groups[1]) < 1024 && f(m.Groups[1]) + f(m.Groups[3]) > 0 && f(m.Groups[4]) > 0 && f(m.Groups[2]) + f(m.Groups[4]) <= 768);
		Assert.True(onScreen("txt-countdown-big"));
		Assert.True(onScreen("txt-callout"));
		Assert.True(onScreen("txt-activityfeed[a-z-]*-TS"));
	}

	// The push of the time left to the finale is sent again after it fails, and stops once it is taken.
	[Fact]
	public void AFailedTimeoutPushIsSentAgainUntilTaken()
	{
		// The handler counts loads of the experience; on the first one only, it changes the
		// experience's "url" entry to another address before the push is sent.
		TimesSquareManager manager = (TimesSquareManager)UnityEngine.Object.FindObjectOfType(typeof(TimesSquareManager));
		int loads = 0;
		GenericTSEventDelegate loaded = () => { if (++loads == 1) ((Hashtable)TimesSquareManager.currentExperience["urls"])["url"] = "/api/shared-experience/0"; };
		TimesSquareManager.ExperienceLoaded += loaded;
		// _UpdateTimeout is a non-public coroutine, so it is fetched by reflection and started on
		// the scene's manager.
		manager.StartCoroutine((IEnumerator)typeof(TimesSquareManager).GetMethod("_UpdateTimeout", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null));
		Assert.True(Game.RunUntil(() => loads == 2, 10));
		// One more second must pass with no third load, so sending stops after the second push.
		Game.Run(1);
		// The handler is removed and the experience cleared, so later tests start without either.
		TimesSquareManager.ExperienceLoaded -= loaded;
		TimesSquareManager.currentExperience = null;
		Assert.Equal(2, loads);
	}

	[Fact]
	public void CreditsRollWithTheDiversOrTheStockAvatars()
	{
		string reply = new HttpClient().PostAsync("http://127.0.0.1:" + GameFixture.Port + "/api/shared-experience",
			new StringContent("{\"promotionid\":\"Credits test\"}", System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
		bool ok = true;
		// The server's reply is decoded into the Hashtable the manager reads; ok is passed by ref
		// and is not checked.
		TimesSquareManager.currentExperience = (Hashtable)JSON.JsonDecode(reply, ref ok);
		TimesSquareManager.BeginFinale();
		TimesSquareManager.BeginCredits();
		Assert.True(Game.RunUntil(() => Game.Shows("txt-initial"), 10));
		Assert.True(Game.RunUntil(() => Game.Shows("txt-thankyou"), 30));
		// Scrolling credits must also draw a texture with positive width below the top edge.
		Assert.True(Game.RunUntil(() => Game.Shows("txt-scrolling") && EngineHost.LastGui.Any(g => g.kind == "Texture" && g.rect.width > 0 && g.rect.y > 0), 30));
		Assert.True(Game.RunUntil(() => !Game.Shows("txt-scrolling"), 60));
		// Unhooks the logo's Render from the master render event, so it stops drawing in later
		// tests.
		GUIMasterManager.Render -= ((GUITSLogo)UnityEngine.Object.FindObjectOfType(typeof(GUITSLogo))).Render;
		TimesSquareManager.currentExperience = null;
	}

	[Fact]
	public void NetworkDotTurnsRedWhenTheStatusFailsAndGreenWhenItReturns()
	{
		// connectionState is non-public, so the dot's state is read by reflection.
		FieldInfo state = typeof(GUIActivityPanel).GetField("connectionState", BindingFlags.Instance | BindingFlags.NonPublic);
		Func<int> dot = () => (int)state.GetValue(GUIActivityPanel.singleton);
		object status = NetworkManager.api["status"];
		// The status entry of the API index is pointed at a path the server does not answer;
		// restoring the saved entry must bring the dot back to Good.
		NetworkManager.api["status"] = "/api/status-gone";
		Assert.True(Game.RunUntil(() => dot() == (int)ConnectionState.Bad, 30));
		NetworkManager.api["status"] = status;
		Assert.True(Game.RunUntil(() => dot() == (int)ConnectionState.Good, 30));
	}

	[Fact]
	public void PageEventsAndErrorsHeartbeatAndIpReachTheTrackEndpoint()
	{
		UWK.Bridge.Invoke("GlobalPanel", "TrackEvent", "PanelClick", "j14-button");
		UWK.Bridge.Invoke("GlobalPanel", "JSErrorLog", "j14 is not defined");
		// Both records must reach the server as semicolon-separated lines within 30 s; each check
		// fetches the track twice.
		Assert.True(Game.RunUntil(() => Track().Contains(";PanelClick;;j14-button") && Track().Contains(";Exception;;JavascriptError;j14 is not defined"), 30));
		string track = Track();
		Assert.Contains(";IpAddress;;127.0.0.1", track);
		Assert.Contains(";Heartbeat;;", track);
	}

	[Fact]
	public void TypingDebugUnlocksTheDebugKeysAndThePageTurnsOnTheHud()
	{
		Assert.True(Game.RunUntil(() => !CameraManager.IsInIntroCamMode(), 30));
		// "DEDBUG" does not unlock the keys, then "DEBUG" does; 0.1 s between presses gives each
		// key its own frames.
		foreach (KeyCode k in new[] { KeyCode.D, KeyCode.E, KeyCode.D, KeyCode.B, KeyCode.U, KeyCode.G }) { EngineHost.PressKey(k); Game.Run(0.1f); }
		Assert.False(InputManager.debugKeysActive);
		foreach (KeyCode k in new[] { KeyCode.D, KeyCode.E, KeyCode.B, KeyCode.U, KeyCode.G }) { EngineHost.PressKey(k); Game.Run(0.1f); }
		Assert.True(InputManager.debugKeysActive);

		// The page's ResetHUD call turns the debug HUD on; it is turned off after the check.
		UWK.Bridge.Invoke("GlobalPanel", "ResetHUD");
		Game.Run(0.1f);
		Assert.Contains(EngineHost.LastGui, g => g.text != null && g.text.StartsWith("Loading cookie data:"));
		DebugDisplay.singleton.toggleHUD(false);
	}

	[Fact]
	public void InstallSceneCallsThePageOnce()
	{
		// With --install, the page call must appear exactly once in 2 s.
		string output = Game.RunPlayer("wait 2\n", 60, "--install");
		Assert.Single(Regex.Matches(output, "Application.ExternalCall goToSphere\\(\\)"));
	}

	[Fact]
	public void NotificationTestScreenShowsOnePriorityLevelAtATime()
	{
		string output = Game.RunPlayer("wait 1\nscreen\nclick Connection: Active\nwait 0.5\nscreen\nclick MissionAssigned: Active\nwait 0.5\nscreen\n", 60, "--notifications");
		// Each screen dump starts at its Connection button, so Skip(1) drops the log before the
		// first dump and three pieces must remain.
		string[] screens = output.Split("[screen] Button Connection:").Skip(1).ToArray();
		Assert.Equal(3, screens.Length);
		Assert.Contains("MissionAssigned: Active", screens[0]);
		Assert.DoesNotContain("XP: Active", screens[0]);
		// After the click, the second dump's piece begins with " Destroying", and XP must still be
		// absent; it appears, with Tutorial, only once MissionAssigned is clicked too.
		Assert.StartsWith(" Destroying", screens[1]);
		Assert.DoesNotContain("XP: Active", screens[1]);
		Assert.Contains("XP: Active", screens[2]);
		Assert.Contains("Tutorial: Active", screens[2]);
	}
}
