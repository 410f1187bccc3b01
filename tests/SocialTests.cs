using System.Collections;
using System.Linq;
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
		string page = EngineHost.LastGui.First(g => g.text != null && g.text.StartsWith("[web view TwitterPopup:")).text;
		Assert.Contains("127.0.0.1:" + GameFixture.Port + "/twitter/home?status=%22", page);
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
}
