using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The start: the scene built as the Player builds it dives into the starting habitat.
[Collection("Game")]
public class StartTests
{
	[Fact]
	public void DivesIntoTheStartingHabitatAsAGuest()
	{
		Assert.True(AppBase.doveIn);
		Assert.True(UserManager.MyUser.isGuest);
		Assert.Equal(NetworkManager.Singleton.GetStartingSphereId(), SphereManager.GetCurrentSphere());
		Assert.True(Game.RunUntil(() => SimInstance.Instance.crittersInPopulation > 0, 30));
	}

	// A member logs in from the first-dive-in prompt, goes through the tutorial by its own buttons
	// (the store's buy brings the ownership moment, then the done prompt) and reaches the HUD; the
	// buy comes before the member's first owned-fish list (the poll is every 30 s).
	[Fact]
	public void AMemberLogsInFinishesTheTutorialAndQuitsFromTheTopRow()
	{
		string output = Game.RunPlayer("waitfor login\ntype @email diver@example.com\ntype @password ocean\nclick login\nwaitfor nothanks\nclick nothanks\nwaitfor upload\nclick skip\n" +
			"waitfor Sea Otter\nclick skip\nwaitfor buy\nclick buy\nwaitfor done\nclick done\nwaitfor nextcam\nclick nextcam\nwait 1\nscreen\nclick quit\nwait 10\n", 600);
		Assert.Contains("MOTutorial - COMPLETE", output);
		Assert.Contains("{travel-owned}", output);
		Assert.Contains("{txt-activityfeed", output);
		Assert.Contains("[screen] Label 1 {txt-camnum}", output);
		Assert.DoesNotContain("No control matched", output);
		Assert.Contains("ElneDex is quiting now.", output);
	}

	// The missions come page by page until a page answers total 0.
	[Fact]
	public void MissionsLoadPageByPageUntilAnEmptyPage()
	{
		List<int> pages = new List<int>();
		NetworkManager.Singleton.LoadAvailableMessages(json => pages.Add(json.list.Count));
		Assert.True(Game.RunUntil(() => pages.Count > 0 && pages[pages.Count - 1] < 5, 20));
		Game.Run(1);
		Assert.True(pages.Count > 1);
		Assert.All(pages.GetRange(0, pages.Count - 1), n => Assert.Equal(5, n));
		Assert.DoesNotContain(0, pages);
	}
}
