using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Invites, following players, Facebook connect, stories and photos, Twitter and the activity feeds.
[Collection("Game")]
public class SocialTests
{
	// Sends a request through the client's own HTTP stack (and so its session) and waits for it.
	static HTTP.Request Call(string method, string path)
	{
		HTTP.Request request = new HTTP.Request(method, NetworkManager.apiBaseURL.TrimEnd('/') + path);
		request.Send();
		Game.RunUntil(() => request.isDone, 10);
		return request;
	}

	static bool ViewOpen(string name)
	{
		return EngineHost.LastGui.Any(g => g.text != null && g.text.StartsWith("[web view " + name + ":"));
	}

	// What the Facebook auth page does once the player grants: the account is linked and handed back.
	static void GrantFacebook()
	{
		string user = Call("post", "/web/facebook/auth").response.Text;
		UWK.Bridge.Invoke("FacebookAuthPopup", "FacebookMergedAccount", user);
		UWK.Bridge.Invoke("FacebookAuthPopup", "FacebookGrantedPermission");
		Assert.True(Game.RunUntil(() => UserManager.MyUser.FacebookConnected && !ViewOpen("FacebookAuthPopup"), 10));
	}

	// The guest's log-in prompt (with its password field) also names a field "email", and each
	// drawn field takes one queued entry.
	static void TypeEmail(string text)
	{
		for (int i = EngineHost.LastGui.Count(g => g.kind == "PasswordField"); i >= 0; i--) EngineHost.QueueType("email", text);
	}

	[Fact]
	public void TutorialInviteChecksTheAddressAndShowsTheServersAnswer()
	{
		GUIInvitePanel.StartDrawingInvitePanel();
		Assert.True(Game.RunUntil(() => Game.Shows("Sea Otter"), 10));
		EngineHost.QueueClick("email");
		Game.Run(0.5f);
		EngineHost.QueueType("name", "Coral");
		TypeEmail("coral.example.com");
		Game.Run(0.2f);
		EngineHost.QueueClick("send");
		Assert.True(Game.RunUntil(() => Game.Shows("Email not valid"), 5));
		EngineHost.QueueClick("ok");
		Game.Run(0.2f);
		EngineHost.QueueType("name", "Coral");
		TypeEmail("coral@example.com");
		Game.Run(0.2f);
		EngineHost.QueueClick("send");
		Assert.True(Game.RunUntil(() => Game.Shows(UserManager.MyUser.isGuest ? "Register first" : "Email Sent"), 10));
		EngineHost.QueueClick("ok");
		Game.Run(0.2f);
		EngineHost.QueueClick("skip");
		Assert.True(Game.RunUntil(() => !Game.Shows("Sea Otter"), 10));
	}

	[Fact]
	public void FamousUsersAreListedFollowedAndUnfollowed()
	{
		GUIFamousUserPanel.StartDrawingFamousUserPanel();
		Assert.True(Game.RunUntil(() => Game.Shows("follow"), 10));
		EngineHost.QueueClick("follow");
		Assert.True(Game.RunUntil(() => Game.Shows("following"), 5));
		Game.Run(1);
		Assert.Contains(Call("get", "/api/celebrities").response.Array.Cast<Hashtable>(), c => (bool)c["follow"]);
		EngineHost.QueueClick("following");
		Game.Run(1);
		Assert.DoesNotContain(Call("get", "/api/celebrities").response.Array.Cast<Hashtable>(), c => (bool)c["follow"]);
		EngineHost.QueueClick("skip");
		Assert.True(Game.RunUntil(() => !Game.Shows("skip"), 10));
	}

	[Fact]
	public void CinematicInviteConnectsFacebookAndPostsTheStory()
	{
		int posts = 0;
		SharedPostDelegate before = Facebook.SharedPost;
		Facebook.SharedPost = (result) => posts++;
		GUICinematicInvite.StartDrawingInvite();
		Assert.True(Game.RunUntil(() => Game.Shows("twitter"), 10));
		if (!UserManager.MyUser.FacebookConnected) {
			EngineHost.QueueClick("facebook");
			Assert.True(Game.RunUntil(() => ViewOpen("FacebookAuthPopup"), 5));
			UWK.Bridge.Invoke("FacebookAuthPopup", "FacebookDeniedPermission");
			Assert.True(Game.RunUntil(() => !ViewOpen("FacebookAuthPopup"), 5));
			Assert.False(UserManager.MyUser.FacebookConnected);
			EngineHost.QueueClick("facebook");
			Assert.True(Game.RunUntil(() => ViewOpen("FacebookAuthPopup"), 5));
			GrantFacebook();
		}
		else {
			EngineHost.QueueClick("facebook");
		}
		Assert.True(Game.RunUntil(() => posts > 0, 10));
		Facebook.SharedPost = before;
		GUICinematicInvite.StopDrawingInvite();
		Game.Run(2);
	}

	[Fact]
	public void TweetPageOpensOnTheStandInAndClosingItClosesTheInvite()
	{
		GUICinematicInvite.StartDrawingInvite();
		Assert.True(Game.RunUntil(() => Game.Shows("twitter"), 10));
		EngineHost.QueueClick("twitter");
		Assert.True(Game.RunUntil(() => ViewOpen("TwitterPopup"), 5));
		EngineHost.QueueClick("close-small");
		Assert.True(Game.RunUntil(() => !ViewOpen("TwitterPopup") && !Game.Shows("twitter"), 10));
	}

	[Fact]
	public void PhotoIsTakenSharedAndReportedToTheFeeds()
	{
		GUIStateManager.TakePhoto();
		Assert.True(Game.RunUntil(() => PhotoManager.IsPhotoTaken() && !PhotoManager.IsTakingPhoto(), 10));
		Assert.True(GUIStateManager.isPhotoPanelVisible);
		Assert.Equal(CameraManager.ScreenWidth, PhotoManager.CurrentPhoto().width);
		System.IO.File.Delete("Screenshot.png");
		EngineHost.PressKey(KeyCode.O);
		Game.Run(0.1f);
		Texture2D shot = new Texture2D(1, 1);
		Assert.True(shot.LoadImage(System.IO.File.ReadAllBytes("Screenshot.png")));
		Assert.Equal(Screen.width * 4, shot.width);
		if (!UserManager.MyUser.FacebookConnected) {
			Facebook.ShowAuth("publish_stream,offline_access");
			Game.Run(0.5f);
			GrantFacebook();
		}
		PhotoManager.SharePhoto("Reef at noon");
		Assert.True(Game.RunUntil(() => !PhotoManager.IsPhotoTaken(), 10));
		Feed feed = (Feed)FeedsManager.Instance.feeds["Public"];
		Assert.True(Game.RunUntil(() => feed.messages.Any(m => (string)m["type"] == "facebook_photo_share" && (int)m["userid"] == UserManager.MyUser.userID), 30));
		GUIStateManager.CloseFloatingPanel();
	}

	// Lifts the guest intro's hold on the HUD while a test looks at it.
	static void WithHud(System.Action body)
	{
		bool tutorial = GUIStateManager.isTutorialActive, firstTime = UserManager.firstTimeGuest;
		GUIStateManager.isTutorialActive = false;
		UserManager.firstTimeGuest = false;
		try { body(); } finally { GUIStateManager.isTutorialActive = tutorial; UserManager.firstTimeGuest = firstTime; }
	}

	// Another account follows the kiosk member (past its tutorial) through the server; the member's
	// connection poll (a member's only) brings the "new followers" side message. On the same run, a
	// ticker line's avatar opens that player's profile page and a fish's arrival line follows that fish.
	[Fact]
	public void AMemberSeesANewFollowerAndTickerLinesOpenTheProfileAndFollowTheFish()
	{
		string server = "http://127.0.0.1:" + GameFixture.Port;
		HttpClient pro = new HttpClient();
		FormUrlEncodedContent login = new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = "pro@example.com", ["password"] = "ocean" });
		JsonNode kai = JsonNode.Parse(pro.PostAsync(server + "/api/session", login).Result.Content.ReadAsStringAsync().Result);
		Assert.True(pro.PostAsync(server + "/api/users/" + kai["userid"] + "/connections/6", null).Result.IsSuccessStatusCode);
		string output = Game.RunPlayer("waitfor You have 1 new followers.\nscreen\nwaitfor Open Profile\n" +
			"click Open Profile\nwait 2\nscreen\nclick close-small\nwaitfor Follow Species\nclick Follow Species\nwait 2\nquit\n", 360, "",
			"BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		Assert.Contains("SEND NEW CONNECTION MESSAGE!", output);
		Assert.Contains("Label You have 1 new followers.", output);
		Assert.Matches(@"CLICK USER AVATAR = [1-9]", output);
		Assert.Contains("[web view GlobalPanel:", output);
		Assert.Contains("Feed message clicked: type: sim_arrived parsedMetadata: True", output);
		Assert.DoesNotContain("is not in the sphere (feed)", output);
		Assert.DoesNotContain("No control matched", output);
	}

	// A story-worthy event reported by a page gives a connected player the small notice; its click
	// opens the full message, whose share button posts the story to the Graph.
	[Fact]
	public void AGiftSentStoryIsOfferedOpenedAndShared()
	{
		if (!UserManager.MyUser.FacebookConnected) {
			Facebook.ShowAuth("publish_stream,offline_access");
			Game.Run(0.5f);
			GrantFacebook();
		}
		int posts = 0;
		SharedPostDelegate before = Facebook.SharedPost;
		Facebook.SharedPost = (result) => posts++;
		WithHud(() => {
			UWK.Bridge.Invoke("Global", "GiftSent", "2");
			Assert.True(Game.RunUntil(() => Game.Shows("Share your gift"), 15));
			EngineHost.QueueClick("NO HOVER");
			Assert.True(Game.RunUntil(() => Game.Shows("Post Story to Facebook"), 10));
			Assert.True(Game.Shows("You sent gifts to your friends. Share it?"));
			EngineHost.QueueClick("ok");
			Assert.True(Game.RunUntil(() => posts > 0 && !Game.Shows("Post Story to Facebook"), 10));
		});
		Facebook.SharedPost = before;
	}

	// A member past the tutorial sees the ticker move through its lines one at a time (fish
	// arriving, then an event) on the screen, beside the fish count.
	[Fact]
	public void TheTickerMovesThroughTheFeedLinesOnTheScreen()
	{
		string output = Game.RunPlayer("waitfor txt-fishpop\n" + string.Concat(Enumerable.Repeat("screen\nwait 3\n", 14)) + "quit\n", 300, "",
			"BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		MatchCollection drawn = Regex.Matches(output, @"\[screen\] Label (.+) \{(txt-activityfeed[a-z-]*|txt-fishpop)\} @\(x:[\d.]+, y:([\d.]+), width:[\d.]+, height:([\d.]+)\)");
		List<Match> onScreen = drawn.Where(m => float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) > 0 && float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) + float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) <= 768).ToList();
		HashSet<string> lines = onScreen.Where(m => m.Groups[2].Value != "txt-fishpop").Select(m => m.Groups[1].Value).ToHashSet();
		Assert.Contains("Big Blu has started its migration.", lines);
		Assert.True(lines.Count >= 3, string.Join(" | ", lines));
		Assert.Contains(onScreen, m => m.Groups[2].Value == "txt-fishpop");
	}
}
