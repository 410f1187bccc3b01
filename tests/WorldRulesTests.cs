using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// World rules in the habitats' own objects, and the whale cinematic with its donation.
[Collection("Game")]
public class WorldRulesTests
{
	static void TravelTo(int sphere)
	{
		UWK.Bridge.Invoke("Global", "TravelToSphere", sphere.ToString());
		Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == sphere && !CameraManager.IsInTravelCamera(), 30));
		Game.Run(0.5f);
	}

	static bool GlobalPanelOpen()
	{
		return EngineHost.LastGui.Any(g => g.text != null && g.text.StartsWith("[web view GlobalPanel:"));
	}

	// Travelling to the unowned whale habitat: its rule object plays the cinematic, the divers' wall
	// shows, its end brings the share invite, closing that brings the donation prompt, whose button
	// opens the store (unpaid: nothing owned). The store's paid answer, simulated here, owns the
	// habitat and queues the thank-you message (shown after the guest's intro prompt; the Facebook
	// story follows it only for a connected user).
	[Fact]
	public void TheUnownedWhaleHabitatPlaysTheCinematicAndADonationOwnsIt()
	{
		TravelTo(15);
		Assert.True(WMCritterSphereCinematic.isPlaying);
		Assert.True(Game.RunUntil(() => Game.Shows("People across the globe following Big Blu as she roams around the world"), 10));
		Assert.Contains(SimInstance.Instance.critters.Take(SimInstance.Instance.crittersInPopulation), c => c != null && c.dbVariantID == 176);

		Assert.True(Game.RunUntil(() => Game.Shows("twitter"), 120));
		EngineHost.QueueClick("Quit");
		Assert.True(Game.RunUntil(() => Game.Shows("donate"), 10));
		EngineHost.QueueClick("Donate");
		Assert.True(Game.RunUntil(GlobalPanelOpen, 10));
		Assert.False(SphereDataManager.GetOwned(15));

		UWK.Bridge.Invoke("Global", "UserDonated");
		Assert.True(SphereDataManager.GetOwned(15));
		EngineHost.QueueClick("close-small");
		Assert.True(Game.RunUntil(() => MessageManager.IsMessageCurrent(21), 10));
		TravelTo(1);
		Unown15();
	}

	// The whale rule belongs to habitat 15 alone: another habitat's arrival plays nothing. The paid
	// answer coming outside it owns the habitat and goes there with the cinematic forced; later, the
	// owned habitat gets the plain whale without the cinematic.
	[Fact]
	public void TheWhaleRuleFiresOnlyInItsHabitatAndOnlyUnownedOrForcedPlaysTheCinematic()
	{
		TravelTo(2);
		Assert.False(WMCritterSphereCinematic.isPlaying);
		UWK.Bridge.Invoke("Global", "UserDonated");
		Assert.True(SphereDataManager.GetOwned(15));
		Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == 15 && !CameraManager.IsInTravelCamera(), 30));
		Game.Run(0.5f);
		Assert.True(WMCritterSphereCinematic.isPlaying);

		TravelTo(1);
		Assert.False(WMCritterSphereCinematic.isPlaying);
		TravelTo(15);
		Assert.False(WMCritterSphereCinematic.isPlaying);
		Assert.True(Game.RunUntil(() => SimInstance.Instance.critters.Take(SimInstance.Instance.crittersInPopulation).Any(c => c != null && c.dbVariantID == 176), 10));
		TravelTo(1);
		Unown15();
	}

	// A habitat's own rule: the open ocean announces its manta migration a while after arrival, and a
	// click starts the migration camera with its frame, both gone when it ends. The Times Square moments have removed themselves outside
	// that build (the manager's round robin goes on past them) and have not run.
	[Fact]
	public void TheOpenOceanAnnouncesItsMigrationAndTheTimesSquareMomentsStayOut()
	{
		bool tutorial = GUIStateManager.isTutorialActive, firstTime = UserManager.firstTimeGuest;
		// Two visits: the second migration starts while the habitat's own ocean shading is current.
		for (int visit = 0; visit < 2; visit++) {
			if (visit > 0) TravelTo(1);
			TravelTo(6);
			GUIStateManager.isTutorialActive = UserManager.firstTimeGuest = false;
			// No director's cut meanwhile: its fade, while pending, would drop the migration's fade.
			GraffitiCameraMode.blockSwitches = true;
			Assert.True(Game.RunUntil(() => Game.Shows("A Global Migration is occurring!! Click to view the migration!!") && Game.Shows("eventStreamButton"), 120));
			EngineHost.QueueClick("eventStreamButton");
			Assert.True(Game.RunUntil(CameraManager.IsInMigrationCamMode, 10));
			Game.Run(0.1f);
			Assert.Contains(EngineHost.LastGui, g => g.texture == "migrationFrame");
			Assert.True(Game.RunUntil(() => !CameraManager.IsInMigrationCamMode() && !EngineHost.LastGui.Any(g => g.texture == "migrationFrame"), 60));
		}
		// The habitat's own ocean shading is back and still eases its sphere out.
		float dist = GlobalOceanShaderAdjust.CurrentDistance();
		GlobalOceanShaderAdjust.ExpandSphere(100, 1);
		Game.Run(2);
		Assert.Equal(dist + 100, GlobalOceanShaderAdjust.CurrentDistance());
		GUIStateManager.isTutorialActive = tutorial;
		UserManager.firstTimeGuest = firstTime;
		Assert.All(new[] { typeof(WMFishplosion), typeof(WMTimesSquareFollowFishMoment) },
			t => Assert.True(((Component)Object.FindObjectOfType(t)).GetComponent<WMResponseRuleBase>().markedForRemove));
		Assert.False(SwimFree.forceMe);
		TravelTo(1);
	}

	// A new player in the whale habitat: the divers' wall draws each diver's nickname under the
	// avatar, on the screen.
	[Fact]
	public void TheDiversWallDrawsTheDiversNicknamesOnTheScreen()
	{
		string output = Game.RunPlayer("waitfor login\npage Global TravelToSphere 15\nwaitfor Sylvia\nscreen\nwait 5\nscreen\nquit\n", 300);
		Assert.Contains(Regex.Matches(output, @"\[screen\] Label Sylvia \{txt-tooltip-front\} @\(x:[\d.]+, y:([\d.]+), width:([\d.]+), height:([\d.]+)\)"),
			m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) + float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) <= 768 && float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) > 0);
	}

	static void Unown15()
	{
		UserManager.MyUser.OwnedSphereIds = UserManager.MyUser.OwnedSphereIds.Where(id => id != 15).ToList();
	}
}
