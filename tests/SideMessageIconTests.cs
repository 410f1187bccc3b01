using System.Net.Http;
using Xunit;

// The game with a side message whose icon cannot be downloaded (nothing listens on port 1).
public class BrokenIconFixture : GameFixture
{
	public BrokenIconFixture() : base("--world", World(world => world.Replace("\"iconUrl\": \"side-tag.png\"", "\"iconUrl\": \"http://127.0.0.1:1/side-tag.png\"")))
	{
	}
}

[CollectionDefinition("BrokenIcon")]
public class BrokenIconCollection : ICollectionFixture<BrokenIconFixture>
{
}

[Collection("BrokenIcon")]
public class SideMessageIconTests
{
	// One icon that fails to load leaves the other side messages loading, and a notice waiting at
	// the start still shows.
	[Fact]
	public void ANotificationShowsWhenASideMessageIconFailsToLoad()
	{
		HttpClient kiosk = MessagesAndRulesTests.LoggedIn("kiosk@example.com");
		MessagesAndRulesTests.Send(kiosk, HttpMethod.Post, "/api/users/6/invites", "{\"toemail\":\"diver@example.com\"}");
		MessagesAndRulesTests.LoggedIn("diver@example.com");
		string output = Game.RunPlayer("waitfor Marina accepted your invite. A reward is waiting for you!\nscreen\n", 200, "",
			"BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		Assert.Contains("Label Marina accepted your invite. A reward is waiting for you!", output);
	}
}
