using System;
using Xunit;

// The game on World Ocean Day: the stand-in server's world with that day set to today.
public class WorldOceanDayFixture : GameFixture
{
	public WorldOceanDayFixture() : base("--world", World(world => System.Text.RegularExpressions.Regex.Replace(world, "\"worldOceanDayDate\": \"[^\"]*\"",
		"\"worldOceanDayDate\": \"" + DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "\"")))
	{
	}
}

[CollectionDefinition("WorldOceanDay")]
public class WorldOceanDayCollection : ICollectionFixture<WorldOceanDayFixture>
{
}

[Collection("WorldOceanDay")]
public class WorldOceanDayTests
{
	// On World Ocean Day the scene's date rule runs its response from the start: a diver past the
	// tutorial gets the World Ocean Day message on arrival.
	[Fact]
	public void OnWorldOceanDayTheMessageShowsFromTheStart()
	{
		string output = Game.RunPlayer("waitfor World Ocean Day\nscreen\n", 200, "",
			"BLU_FORCE_LOGIN_EMAIL", "kiosk@example.com", "BLU_FORCE_LOGIN_PASSWORD", "ocean");
		Assert.Contains("RUN WORLD OCEAN DAY RESPONSE BASE!", output);
		Assert.Contains("Label World Ocean Day {txt-title}", output);
	}
}
