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
}
