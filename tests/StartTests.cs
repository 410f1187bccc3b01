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

	// A singleton that creates itself is made once, on first use, and found again after.
	[Fact]
	public void SingletonBehaviourCreatesOneInstanceOnFirstUse()
	{
		FeedsManager first = FeedsManager.Instance;
		Assert.NotNull(first);
		Assert.Same(first, FeedsManager.Instance);
		Assert.Single(Object.FindObjectsOfType(typeof(FeedsManager)));
	}
}
