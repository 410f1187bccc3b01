/*
 * Tests dive-in, travel, visits, the fish population, roaming fish, limited editions and the
 * director cameras against the shared game. Almost every test first travels to a known habitat
 * with TravelTo, and most end by travelling back to habitat 1, so the next test starts from the
 * same place. Tests that need the top row run inside WithTopRow, which lifts the first-visit flags
 * and restores them even when an assertion fails. Drawn and EngineHost.LastGui read the controls
 * drawn in the latest frame, so some checks depend on the order they are drawn in.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The world's jobs: dive-in, travel, visits, the fish population, visitors, limited editions,
// collections and cameras; then the camera rules they rest on.
[Collection("Game")]
public class WorldTests
{
	// Travels as a web page asks and waits until the habitat is shown under the director camera.
	static void TravelTo(int sphere)
	{
		// No request is sent when the game is already in that habitat; the wait still requires the
		// travel camera and the camera fade to be over.
		if (SphereManager.GetCurrentSphere() != sphere) UWK.Bridge.Invoke("Global", "TravelToSphere", sphere.ToString());
		Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == sphere && !CameraManager.IsInTravelCamera() && !GUIMasterManager.IsCameraFadeActive(), 30));
	}

	// Runs with the top row shown as to a returning player: the first-visit gates are lifted.
	static void WithTopRow(Action body)
	{
		// Both flags are saved, cleared for the body, and restored in finally; the GUI fade-in is
		// not undone.
		bool guest = UserManager.firstTimeGuest, tutorial = GUIStateManager.isTutorialActive;
		UserManager.firstTimeGuest = false;
		GUIStateManager.isTutorialActive = false;
		GUIGraffitiManager.ExternalFadeEntireGUIIn();
		try { body(); }
		finally { UserManager.firstTimeGuest = guest; GUIStateManager.isTutorialActive = tutorial; }
	}

	static int Drawn(string textOrStyle)
	{
		// Counts the controls of the last frame whose text, style or texture equals the argument.
		return EngineHost.LastGui.Count(g => g.text == textOrStyle || g.style == textOrStyle || g.texture == textOrStyle);
	}

	[Fact]
	public void DiveInLoadsTheBasicDataAndTheStartingHabitat()
	{
		TravelTo(NetworkManager.Singleton.GetStartingSphereId());
		Assert.Contains(DatabaseManager.collectionSets, s => s.setID == 1 && s.unlocked);
		Assert.True(Game.RunUntil(() => SimInstance.Instance.crittersInPopulation > 0, 30));
		WithTopRow(() => {
			Game.Run(0.2f);
			// Depends on drawing order: right after the reef image come its owned style and the
			// current-location overlay, at offsets 1 and 2.
			int reef = EngineHost.LastGui.FindIndex(g => g.texture == "coralReefImg");
			Assert.Equal("travel-owned", EngineHost.LastGui[reef + 1].style);
			Assert.Equal("currentLocationOverlay", EngineHost.LastGui[reef + 2].texture);
			// At least three habitats must be drawn as locked.
			Assert.True(Drawn("travel-locked") >= 3);
		});
	}

	[Fact]
	public void TravelsFromAWebPageBehindTheFadeAndBanner()
	{
		TravelTo(1);
		UWK.Bridge.Invoke("Global", "TravelToSphere", "2");
		// The banner must show while the travel camera is active and be gone once it ends.
		Assert.True(Game.RunUntil(() => CameraManager.IsInTravelCamera() && Game.Shows("Traveling to Kelp Forest"), 10));
		Assert.True(Game.RunUntil(() => !CameraManager.IsInTravelCamera(), 10));
		Assert.Equal(2, SphereManager.GetCurrentSphere());
		Assert.False(Game.Shows("Traveling to Kelp Forest"));
		// Arrival counts only once a fish whose variant belongs to habitat 2 is in the simulation.
		Assert.True(Game.RunUntil(() => SimInstance.Instance.critters.Any(c => DatabaseManager.GetSphereIDForVariantID(c.dbVariantID) == 2), 30));
		TravelTo(1);
	}

	[Fact]
	public void TravelWidgetTravelsToAnOwnedHabitatAndOffersTheBundleForALockedOne()
	{
		TravelTo(2);
		WithTopRow(() => {
			Game.Run(0.2f);
			EngineHost.QueueClick("Coral Reef");
			Assert.True(Game.RunUntil(() => CameraManager.IsInTravelCamera(), 5));
			Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == 1 && !CameraManager.IsInTravelCamera() && !GUIMasterManager.IsCameraFadeActive(), 30));
			Game.Run(0.2f);
			// Clicking a locked habitat does not travel: it opens the bundle prompt for habitat 4,
			// and the game stays in habitat 1; the prompt is closed afterwards.
			EngineHost.QueueClick("The Cliff");
			Game.Run(0.2f);
			Assert.Equal(4, GUIBundlePurchasePrompt.habitatID);
			Assert.True(GUIStateManager.isPurchaserBundlePrompt);
			Assert.Equal(1, SphereManager.GetCurrentSphere());
			GUIBundlePurchasePrompt.StopDrawingBundlePurchasePrompt();
		});
	}

	[Fact]
	public void SideMessageTravelsToItsHabitat()
	{
		TravelTo(1);
		WithTopRow(() => {
			SideMessageManager.WhaleMigration("San Diego");
			Assert.True(Game.RunUntil(() => Game.Shows("Big Blu is near San Diego."), 10));
			// The side message is clicked through its "NO HOVER" control, which must start travel
			// to habitat 15.
			EngineHost.QueueClick("NO HOVER");
			Assert.True(Game.RunUntil(() => CameraManager.IsInTravelCamera(), 10));
			Assert.Equal(15, SphereManager.startLoadingSphereID);
		});
		// Arrival is awaited after WithTopRow has restored the flags.
		Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == 15 && !CameraManager.IsInTravelCamera(), 30));
		// The habitat's whale comes in a moment after the arrival; the test leaves once it is there.
		Assert.True(Game.RunUntil(() => SimInstance.Instance.critters.Take(SimInstance.Instance.crittersInPopulation).Any(c => c != null && c.dbVariantID == 176), 10));
		TravelTo(1);
	}

	[Fact]
	public void ComingSoonHabitatShowsItsFrameAndItsExitTravelsBack()
	{
		TravelTo(1);
		TravelTo(10);
		// The coming-soon habitat draws its frame; its exit must travel back to 1 and clear the
		// coming-soon flag.
		Assert.True(Game.RunUntil(() => Game.Shows("Deep Trench"), 5));
		EngineHost.QueueClick("exit");
		Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == 1 && !CameraManager.IsInTravelCamera(), 30));
		Assert.True(Game.RunUntil(() => !GUIStateManager.isInComingSoonSphere, 10));
		Game.Run(0.1f);
		Assert.False(Game.Shows("Deep Trench"));
	}

	[Fact]
	public void VisitsAnotherPlayersHabitatWithTheirNamedFish()
	{
		TravelTo(1);
		// Visiting by the bridge call must end in habitat 5 with the visiting banner shown.
		UWK.Bridge.Invoke("Global", "VisitUserSphere", "3", "3");
		Assert.True(Game.RunUntil(() => CameraManager.IsInTravelCamera(), 10));
		Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == 5 && Game.Shows("You are currently visiting Sylvia's Habitat"), 30));
		// Flyer is one of Sylvia's own fish: only her list, not the player's, has it.
		Assert.True(Game.RunUntil(() => SimInstance.Instance.GetOwnedCritterWithOwnedID(9003) != null, 30));
		CritterInfo flyer = SimInstance.Instance.GetOwnedCritterWithOwnedID(9003);
		Assert.Equal("Flyer", flyer.fishNameObject.nameText);
		Assert.True(flyer.fishNameObject.isOtherUsersFish);
		Assert.NotNull(DatabaseManager.GetItemObjectForVariant(109));
		// From inside a gallery the next player's gallery loads in its place, with a player's banner.
		// The banner takes the name known when the sphere image arrives, which may be before the
		// player's data does.
		UWK.Bridge.Invoke("Global", "VisitUserSphere", "5", "5");
		// The travel banner is matched only by its start and end, since the name in it may still
		// be unknown.
		Assert.True(Game.RunUntil(() => EngineHost.LastGui.Any(g => g.text != null && g.text.StartsWith("Traveling to") && g.text.EndsWith("'s Habitat")), 10));
		Assert.True(Game.RunUntil(() => Game.Shows("You are currently visiting Eugenie's Habitat"), 30));
		Assert.True(Game.RunUntil(() => SimInstance.Instance.GetOwnedCritterWithOwnedID(9005) != null, 40));
		TravelTo(1);
		Assert.False(GUIStateManager.isVisitingUserGallery);
		// Going home clears the visiting flag and sets the visited user ID back to -1.
		Assert.Equal(-1, DynamicCritterManager.visitHabitatUserID);
	}

	[Fact]
	public void VisitWithAnUnknownGuidTravelsWithoutTheVisitingPanel()
	{
		TravelTo(1);
		// An unknown ID still travels to habitat 5, but no visiting banner may be drawn.
		UWK.Bridge.Invoke("Global", "VisitUserSphere", "4", "no-such-guid");
		Assert.True(Game.RunUntil(() => CameraManager.IsInTravelCamera(), 10));
		Assert.True(Game.RunUntil(() => SphereManager.GetCurrentSphere() == 5 && !CameraManager.IsInTravelCamera(), 30));
		Game.Run(1);
		Assert.DoesNotContain(EngineHost.LastGui, g => g.text != null && g.text.StartsWith("You are currently visiting"));
		TravelTo(1);
	}

	[Fact]
	public void PopulationStaysWithinTheHabitatCap()
	{
		TravelTo(1);
		SphereData reef = SphereDataManager.GetData(1);
		// After 40 s, the fish not leaving the scene must number between 1 and the habitat's cap,
		// and every fish's variant must be known.
		Game.Run(40);
		Assert.InRange(SimInstance.Instance.crittersInPopulation - SimInstance.Instance.GetNumCrittersExitingSceneInPopulation(), 1, reef.specMaxPop);
		Assert.All(SimInstance.Instance.critters, c => Assert.NotNull(DatabaseManager.GetItemObjectForVariant(c.dbVariantID)));
	}

	[Fact]
	public void OtherPlayersFishRoamInWithTheirActivityLine()
	{
		TravelTo(1);
		Feed sim = (Feed)FeedsManager.Instance.feeds["Sim"];
		// A roaming fish has waldoData and an owned ID other than -1; its arrival must add a "swam
		// into this habitat." line to the Sim feed.
		Assert.True(Game.RunUntil(() => SimInstance.Instance.critters.Any(c => c.waldoData != null && c.dbOwnedID != -1), 60));
		Assert.True(Game.RunUntil(() => sim.messages.Any(m => ((string)m["content"]).EndsWith("swam into this habitat.")), 10));
	}

	[Fact]
	public void LimitedEditionFishSpawnsOnceARun()
	{
		TravelTo(6);
		// The first check comes 300 s of game time into the run, then one every 600 s.
		Assert.True(Game.RunUntil(() => SimInstance.Instance.GetNumCrittersOfVariantInPopulation(110) > 0, 400));
		// The spawn is reported, so no other player spawns it within the window.
		string spawns = new System.Net.Http.HttpClient().GetStringAsync("http://127.0.0.1:" + GameFixture.Port + "/api/variants/110/spawns?time=120").Result;
		// The query asks for spawns of variant 110 in the last 120 s, and the reply must report
		// one.
		Assert.Contains("\"count\":1", spawns);
		TravelTo(1);
	}

	// ---- cameras ----

	static T Mode<T>() where T : BaseCameraMode { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	[Fact]
	public void TopRowFollowsAFishAndCyclesBackToTheViews()
	{
		// Following a fish must switch to the rope-and-stick mode with a target; Next View must
		// return to view 0 and deactivate that mode.
		TravelTo(1);
		Assert.True(Game.RunUntil(() => SimInstance.Instance.crittersInPopulation > 0, 30));
		WithTopRow(() => {
			Game.Run(0.2f);
			EngineHost.QueueClick("Follow Fish");
			Game.Run(0.2f);
			Assert.True(CameraManager.CurrentCameraFollowsTargets());
			Assert.NotNull(SimManager.GetCritterForCameraTarget());
			Assert.True(Mode<RopeAndStickCameraMode>().modeActive);
			EngineHost.QueueClick("Next View");
			Assert.True(Game.RunUntil(() => !CameraManager.CurrentCameraFollowsTargets(), 5));
			Assert.Equal(0, CameraManager.GetCurrentCameraOrder());
			Assert.False(Mode<RopeAndStickCameraMode>().modeActive);
		});
	}

	[Fact]
	public void DirectorCutsToAnotherViewAfterIdleTime()
	{
		TravelTo(1);
		Assert.True(Game.RunUntil(() => SimInstance.Instance.crittersInPopulation > 0, 30));
		// Starting from view 0 and idling, the director must start a fade, then finish it, landing
		// on a later view or a followed fish.
		CameraManager.JumpToCameraOrder(0);
		WithTopRow(() => {
			// Idle for the dwell time: a fade to black, a new camera, a fade back up.
			Assert.True(Game.RunUntil(() => GraffitiCameraMode.FadeToNewCameraActive, 20));
			Assert.True(Game.RunUntil(() => !GraffitiCameraMode.FadeToNewCameraActive && !GUIMasterManager.IsCameraFadeActive(), 20));
			Assert.True(CameraManager.CurrentCameraFollowsTargets() || CameraManager.GetCurrentCameraOrder() > 0);
			Assert.False(CameraManager.IsInTravelCamera());
		});
		// Jumps back to view 0, so later tests start from the same camera.
		CameraManager.JumpToCameraOrder(0);
	}
}
