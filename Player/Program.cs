// The start: does the Unity player's part. It builds the scene's objects in code, fills art fields
// with blank placeholders, runs the frame loop and shows the GUI as text, taking typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Player
{
	// The game's scene objects, in the order a scene would wake them: StartupObject first.
	static readonly string[] Managers = {
		"StartupObject", "NetworkManager", "ElneDexApp", "GameStateManager", "CalraTia.UpdateManager",
		"DebugDisplay", "Metrics", "TimesSquareManager", "ScoreDataManager", "FUEDataManager", "NetworkMonitor",
		"AudioManager", "SphereManager", "DynamicCritterManager", "SimInstance", "WaldoManager", "SyncManager",
		"PhotoManager", "GUIStateManager", "WMRRManager", "NotificationManager", "EventManager", "SnapshotSetup",
		"LevelingManager", "MouseCursor", "CameraFade", "GlobalOceanShaderAdjust", "HiResScreenShots",
		"AgentInteractionManager", "FeedEventEmitter", "FeedsManager", "TimingManager", "SimFeedListener",
	};
	// The credits start before the logo, so that they lay their avatar rows out below their own text.
	static readonly string[] Panels = {
		"GUIMasterManager", "GUIGraffitiManager", "GUIFloatingPanel", "GUIActivityPanel", "GUIPersonalPanel",
		"GUITopRow", "GUITravelWidget", "GUITravel", "GUIVisitingSphere", "GUIComingSoon", "GUIFeedPanel",
		"GUIFamousUserPanel", "GUIFirstDiveInPrompt", "GUIInvitePanel", "GUITutorialInvitePrompt",
		"GUITutorialLevelUpPrompt", "GUITutorialPanel", "GUITutorialRegisterPrompt", "GUITutorialDonePrompt",
		"GUITutorialStorePrompt", "GUIUpdateUserInfoPanel", "GUICollectPrompt", "GUIClickPrompt",
		"GUIFacebookConnectPrompt", "GUIGuestDiveInRegPrompt", "GUIHelpMessage", "GUIBundlePurchasePrompt",
		"GUIWhaleDonationPanel", "GUICinematicInvite", "GUIFullscreenFrame", "GUICountdown", "GUITSCredits",
		"GUITSLogo", "GUILoginSignupPanel",
	};
	static readonly string[] CameraModes = {
		"RopeAndStickCameraMode", "GraffitiCameraMode", "TravelCameraMode", "CinematicCameraMode",
		"IntroSwimmingCritterCameraMode", "MigrationCameraMode",
	};
	// Bridge calls that only the web store (a billing service) makes.
	static readonly string[] StoreOnly = { "PurchaseCompleted", "ProUpgrade", "UserDonated", "UserCreditsUpdated" };

	static Assembly game = typeof(StartupObject).Assembly;
	// What `waitfor` waits to see drawn (at most 120 s).
	static string waitFor;

	static Component Add(GameObject go, string typeName)
	{
		Component c = go.AddComponent(game.GetType(typeName, true));
		FillArt(c);
		return c;
	}

	// Fills the fields an inspector would: art is missing, so blank placeholders stand in for it;
	// strings, arrays, lists and serializable classes start empty, as Unity's serializer makes them.
	static void FillArt(object c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.IsNotSerialized) continue;
			object value = f.GetValue(c);
			if (value != null && !(value is UnityEngine.Object o && o == null)) continue;
			Type t = f.FieldType;
			object art = null;
			if (t == typeof(Texture2D) || t == typeof(Texture)) art = new Texture2D(4, 4) { name = f.Name };
			else if (t == typeof(GUISkin)) art = new GUISkin { name = f.Name };
			else if (t == typeof(Material)) art = new Material((Shader)null) { name = f.Name };
			else if (t == typeof(Font)) art = new Font { name = f.Name, material = new Material((Shader)null) };
			else if (t == typeof(string)) art = "";
			else if (t.IsArray) art = Array.CreateInstance(t.GetElementType(), 0);
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) art = Activator.CreateInstance(t);
			else if (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) art = Activator.CreateInstance(t);
			if (art != null) f.SetValue(c, art);
		}
	}

	static void Set(string component, string field, object value)
	{
		Type t = game.GetType(component);
		t.GetField(field).SetValue(GameObject.Find(component).GetComponent(t), value);
	}

	// A prefab: an inactive object that Instantiate copies.
	static GameObject Prefab(string name, string component)
	{
		GameObject go = new GameObject(name);
		Add(go, component);
		go.SetActive(false);
		return go;
	}

	// Builds the game's scene.
	public static void BuildScene()
	{
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		main.AddComponent<GlowEffect>();
		new GameObject("MouseCursor").AddComponent<GUITexture>();
		// A manager that an earlier Awake made on demand is kept, not added twice.
		foreach (string name in Managers) if (GameObject.Find(name)?.GetComponent(name) == null) Add(GameObject.Find(name) ?? new GameObject(name), name);
		GameObject.Find("SyncManager").AddComponent<FileWindow>();
		Set("NotificationManager", "NotificationObjectPrefabRef", Prefab("NotificationObject", "NotificationObject"));
		Set("EventManager", "collectionPrefabRef", Prefab("Collectible", "CollectibleRewardData"));
		foreach (string name in Panels) Add(new GameObject(name), name);
		Set("GUIActivityPanel", "maxFeedLength", 60);
		Set("TimesSquareManager", "snapShotFiles", new[] { "sphere-16", "sphere-6", "sphere-2" });
		foreach (string hold in new[] { "timeHoldWebsiteText", "timeHoldThankYouText", "timeHoldFacebook" }) Set("GUITSCredits", hold, 5f);
		Set("GUITSCredits", "timeHoldTickerAndFacebook", 15f);
		Set("GUITSCredits", "facebookRowCount", 5);
		// The screens' rows, sizes, scroll speeds and texts, laid out for a 1024x768 screen.
		Set("GUIActivityPanel", "feedMessageAppMaxCount", 1);
		Set("GUIActivityPanel", "feedMessageTimesSquareMaxCount", 3);
		Set("GUIActivityPanel", "feedGroupObjHeight", 40f);
		Set("GUIActivityPanel", "feedGroupAnimDelta", 2f);
		Set("GUIFeedPanel", "colDisplayCount", 8);
		Set("GUIFeedPanel", "rowDisplayCount", 2);
		Set("GUIFeedPanel", "messageDisplayCount", 16);
		Set("GUIFeedPanel", "feedGroupObjHeight", 50f);
		Set("GUIFeedPanel", "feedGroupAnimDelta", 25f);
		Set("GUIFeedPanel", "messageHoldInterval", 5f);
		Set("GUICountdown", "group1Height", 40);
		Set("GUICountdown", "group1XAnimDelta", 5);
		Set("GUICountdown", "phoneTxt", "Dive in from your phone and your fish swims here");
		Set("GUICountdown", "faceTxt", "Dive in on Facebook and your fish swims here");
		Set("GUITSCredits", "textCredits", "Thank you to everyone who dove in");
		Set("GUITSCredits", "textThankYou", "Thank you for watching");
		Set("GUITSCredits", "textScrolling", "Dive in from anywhere and your fish swims here");
		Set("GUITSCredits", "textScrollingWidthHBuffer", 100);
		Set("GUITSCredits", "textScrollingAnimDelta", 2f);
		Set("GUITSCredits", "facebookIconWidth", 40);
		Set("GUITSCredits", "facebookIconHeight", 40);
		Set("GUITSCredits", "facebookIconXBuffer", 10);
		Set("GUITSCredits", "facebookIconYBuffer", 5);
		new GameObject("ocean_intro").AddComponent<MeshRenderer>();
		Add(new GameObject("CameraManager"), "CameraManager");
		foreach (string name in CameraModes) Add(new GameObject(name), name);
		// The level's own views, in the order the user cycles them: a static one, then cinematic ones.
		GameObject[] views = { new GameObject("View1"), new GameObject("View2"), new GameObject("View3") };
		foreach (GameObject view in views) Add(view, "CinematicCameraMode");
		((BaseCameraMode)views[0].GetComponent("CinematicCameraMode")).cameraType = CameraType.StaticCamera;
		new GameObject("Level").AddComponent<LevelCameraData>().cameraOrder = views;
		foreach (string panel in new[] { "GlobalPanel", "FishInfoPanel", "UtilityPanel", "SignupPanel" }) Add(new GameObject(panel), "WebBrowserView");
		new GameObject("Sun");
		new GameObject("CamPlane").tag = "CamPlane";
		GameObject wod = Rule("WorldOceanDay", null, "WMRRTriggerOncePerSphereLoad", "WMRDateCheck", "WMWorldOceanDay");
		wod.GetComponent<WMRDateCheck>().dateName = "worldOceanDayDate";
		wod.GetComponent<WMRRTriggerOncePerSphereLoad>().requiresInitialEvaluate = false;
		// Habitat 15's missing bundle: the whale cinematic's rule object, fired on arrival, with its intro and outro views.
		GameObject whale = Rule("sphere-15", null, "WMRRTriggerOncePerSphereLoad", "WMRTrue", "WMWhaleMigrationCinematic");
		whale.GetComponent<WMRRTriggerOncePerSphereLoad>().requiresInitialEvaluate = false;
		WMWhaleMigrationCinematic cinematic = whale.GetComponent<WMWhaleMigrationCinematic>();
		cinematic.introCamera = (BaseCameraMode)Rule("WhaleIntro", whale, "CinematicCameraMode").GetComponent("CinematicCameraMode");
		cinematic.outroCamera = (BaseCameraMode)Rule("WhaleOutro", whale, "CinematicCameraMode").GetComponent("CinematicCameraMode");
		cinematic.midSimChoice = 1f;
		cinematic.simActiveTime = 20f;
		// Habitat 6's: the manta rays' migration, announced a while after each arrival, and the level's own ocean shading.
		GameObject migration = Rule("sphere-6", null, "WMRRTriggerOncePerSphereLoad", "WMRRandomTimeDelay", "WMMigrationResponse", "GlobalOceanShaderAdjust");
		migration.GetComponent<WMRRTriggerOncePerSphereLoad>().requiresInitialEvaluate = false;
		migration.GetComponent<WMMigrationResponse>().variantID = 109;
		migration.GetComponent<WMMigrationResponse>().theMessage = "Manta rays are passing through the open ocean.";
		// The migrating manta ray's bundle: its collision box, by which the migration camera spaces the school.
		GameObject manta = new GameObject("manta-ray");
		Rule("boxCollider", manta).AddComponent<BoxCollider>().size = new Vector3(10, 5, 20);
		foreach (GameObject bundle in new[] { whale, migration, manta }) { bundle.SetActive(false); WWW.HostedMainAssets[bundle.name] = bundle; }
		// The Times Square build's moments (elsewhere their rule removes them): the finale's fishplosion, and a followed fish a while after each arrival.
		GameObject finale = Rule("Fishplosion", null, "WMRRTriggerOnce", "WMRUsingTimesSquareBuild", "WMFishplosion");
		finale.GetComponent<WMRRTriggerOnce>().requiresInitialEvaluate = false;
		finale.GetComponent<WMFishplosion>().pointOfTogetheredness = finale;
		finale.GetComponent<WMFishplosion>().lockAtCamera = (BaseCameraMode)views[0].GetComponent("CinematicCameraMode");
		GameObject follow = Rule("FollowFishMoment", null, "WMRRTriggerOncePerSphereLoad", "WMRAnd", "WMTimesSquareFollowFishMoment");
		follow.GetComponent<WMRRTriggerOncePerSphereLoad>().requiresInitialEvaluate = false;
		follow.GetComponent<WMRAnd>().leftExp = Rule("TimesSquareOnly", follow, "WMRUsingTimesSquareBuild");
		follow.GetComponent<WMRAnd>().rightExp = Rule("AfterAWhile", follow, "WMRRandomTimeDelay");
	}

	// A scene object with these components, under parent when one is given.
	static GameObject Rule(string name, GameObject parent, params string[] parts)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		foreach (string part in parts) Add(go, part);
		return go;
	}

	public static void Main(string[] args)
	{
		GameObject root = new GameObject("Scene");
		int avatar = Array.IndexOf(args, "--avatar");
		if (avatar >= 0 && avatar + 1 < args.Length) FileWindow.ChosenFile = args[avatar + 1];
		if (Array.IndexOf(args, "--notifications") >= 0) Add(root, "UnitTest");
		else if (Array.IndexOf(args, "--install") >= 0) Add(root, "InstallUnityScene");
		else BuildScene();

		ConcurrentQueue<string> input = new ConcurrentQueue<string>();
		bool inputClosed = false;
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Enqueue(line); inputClosed = true; }) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (!EngineHost.QuitRequested) {
			double now = clock.Elapsed.TotalSeconds;
			EngineHost.Tick((float)(now - last));
			last = now;
			if (waitFor != null && (now >= waitUntil || Drawn(waitFor))) {
				if (now >= waitUntil) Console.WriteLine("[player] not drawn: " + waitFor);
				waitFor = null;
				waitUntil = now;
			}
			if (now >= waitUntil && input.TryDequeue(out string command)) waitUntil = now + Run(command.Trim());
			else if (inputClosed && input.IsEmpty && now >= waitUntil) Quit();
			Thread.Sleep(Math.Max(0, 33 - (int)((clock.Elapsed.TotalSeconds - now) * 1000)));
		}
	}

	// True when the last GUI pass drew a control that a click on X would press (or a label with text or style X).
	static bool Drawn(string x)
	{
		return EngineHost.LastGui.Exists(g => new[] { g.text, g.style, g.texture, g.tooltip }.Any(s => string.Equals(s, x, StringComparison.OrdinalIgnoreCase)));
	}

	static void Quit()
	{
		if (StartupObject.singleton != null) StartupObject.singleton.DelayedFrameQuit(120);
		else Application.Quit();
	}

	// The critters in front of the camera and inside the screen, with their screen points (origin bottom left).
	static List<KeyValuePair<CritterInfo, Vector3>> DrawnFish()
	{
		List<KeyValuePair<CritterInfo, Vector3>> drawn = new List<KeyValuePair<CritterInfo, Vector3>>();
		Camera cam = CameraManager.GetCurrentCamera();
		if (SimInstance.Instance == null) return drawn;
		foreach (CritterInfo c in SimInstance.Instance.critters) {
			if (c.critterObject == null || !c.critterObject.activeInHierarchy) continue;
			Vector3 p = cam.WorldToScreenPoint(c.critterTransform.position);
			if (p.z > cam.nearClipPlane && p.z < cam.farClipPlane && p.x >= 0 && p.x < Screen.width && p.y >= 0 && p.y < Screen.height) drawn.Add(new KeyValuePair<CritterInfo, Vector3>(c, p));
		}
		return drawn;
	}

	// Runs one typed command; answers how many seconds to wait before the next.
	static double Run(string command)
	{
		string[] words = command.Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : "";
		switch (words[0]) {
		case "screen":
			foreach (GuiItem item in EngineHost.LastGui)
				Console.WriteLine("[screen] " + item.kind + " " + (item.text ?? "") + (item.style != null ? " {" + item.style + "}" : "") + (item.texture != null ? " <" + item.texture + ">" : "") + " @" + item.rect);
			foreach (KeyValuePair<CritterInfo, Vector3> fish in DrawnFish())
				Console.WriteLine("[screen] Fish " + DatabaseManager.GetVariantName(fish.Key.dbVariantID) + " #" + fish.Key.masterIndex + " @(x:" + fish.Value.x.ToString("F2", CultureInfo.InvariantCulture) + ", y:" + (Screen.height - fish.Value.y).ToString("F2", CultureInfo.InvariantCulture) + ")");
			break;
		case "fish":
			// Points the mouse at the fish and presses the button for a frame, as a user clicking it would.
			KeyValuePair<CritterInfo, Vector3> target = DrawnFish().Find(f => rest == "#" + f.Key.masterIndex || string.Equals(rest, DatabaseManager.GetVariantName(f.Key.dbVariantID), StringComparison.OrdinalIgnoreCase));
			if (target.Key == null) Console.WriteLine("[player] no fish drawn named " + rest);
			else { EngineHost.MousePosition = target.Value; EngineHost.PressKey(KeyCode.Mouse0); }
			break;
		case "click": EngineHost.QueueClick(rest); break;
		case "type":
			// "@NAME": the field of that control name; "#N": the Nth field the last GUI pass drew, named or not.
			string[] field = rest.Split(' ', 2);
			if (rest.StartsWith("@") || Regex.IsMatch(rest, @"^#\d+( |$)")) EngineHost.QueueType(rest.StartsWith("@") ? field[0].Substring(1) : field[0], field.Length > 1 ? field[1] : "");
			else EngineHost.QueueType(null, rest);
			break;
		case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
		case "wait": return double.Parse(rest, CultureInfo.InvariantCulture);
		case "waitfor": waitFor = rest; return 120;
		case "page":
			// A JSON argument (from "{" on) runs to the end of the line, spaces and all.
			string[] p = rest.Split(' ', 3);
			if (p.Length < 2 || Array.IndexOf(StoreOnly, p[1]) >= 0) Console.WriteLine("[player] refused: " + rest);
			else UWK.Bridge.Invoke(p[0], p[1], p.Length < 3 ? new string[0] : p[2].StartsWith("{") ? new[] { p[2] } : p[2].Split(' '));
			break;
		case "quit": Quit(); break;
		case "": break;
		default: Console.WriteLine("[player] commands: screen, click X, fish NAME|#N, type [@FIELD|#N] X, key K, wait S, waitfor X, page VIEW FUNCTION [ARGS], quit"); break;
		}
		return 0;
	}
}
