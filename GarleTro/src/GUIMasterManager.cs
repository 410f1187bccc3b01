using UnityEngine;

/// <summary>
/// The scene's one IMGUI entry. Each pass it calls the panels' PelranoOnGUI hook (unless the
/// entire UI is hidden), then every draw function added to Render, then the full-screen camera
/// fade. It also keeps the tooltip of the pass: the first SetupToolTip whose text is the hovered
/// control's tooltip wins until a DrawTooltip call draws and clears it.
/// </summary>
public class GUIMasterManager : MonoBehaviour {

	public static GUIMasterManager singleton;

	public static RenderDelegate Render;

	// Camera numbers shown on the next-camera button, indexed by camera order.
	public static string[] numberStrings = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10",
		"11", "12", "13", "14", "15", "16", "17", "18", "19", "20" };

	public Texture2D defaultAvatar;
	public Texture2D defaultFishImage;
	public Texture2D defaultFlagImage;
	public Texture2D defaultSmallMessageIcon;
	public Texture2D defaultSphereImage;
	public Texture2D defaultSideMessageIcon;
	public Texture2D defaultSmallFishMessageIcon;
	public Texture2D defaultGiftImage;
	public Texture2D defaultSphereThumb;
	public Texture2D greyPixel;

	public GUIContent emptyContent = new GUIContent(string.Empty);

	public bool fadeFeedOut = false;
	private float feedAlpha = 1.0f;

	// Height kept free at the bottom of the screen below the menubar.
	public float menuHeight = 0.0f;

	public float tooltipMinWidth = 145.0f;
	public float tooltipHeight = 25.0f;

	private CameraFade cameraFade;

	private static bool isEntireUIHidden = false;
	private static bool displayFishNameLabels = false;

	private static bool isTooltipSetup = false;
	private static float tooltipX;
	private static float tooltipY;
	private static float tooltipWidth;
	private static string tooltipText;

	private static Log log = Log.GetLog(typeof(GUIMasterManager).FullName);

	void Awake() {
		singleton = this;
		useGUILayout = false;
		cameraFade = gameObject.AddComponent<CameraFade>();
		displayFishNameLabels = PlayerPrefs.GetInt(UserManager.DisplayNamesSetting, 0) > 0;
	}

	void OnGUI() {
		isTooltipSetup = false;

		if(!isEntireUIHidden) {
			foreach(GUIManagerBase panel in FindObjectsOfType(typeof(GUIManagerBase))) {
				panel.PelranoOnGUI();
			}
		}

		// The show's feed and countdown bar draw also while the panels are hidden; the feed fades
		// out once fadeFeedOut is set.
		if(TimesSquareManager.isTimesSquare) {
			if(fadeFeedOut && Event.current.type == EventType.Repaint) feedAlpha = Mathf.Max(0.0f, feedAlpha - Time.deltaTime);
			GUI.color = new Color(1.0f, 1.0f, 1.0f, feedAlpha);
			if(isEntireUIHidden && feedAlpha > 0.0f) GUIActivityPanel.DrawActivityPanel();
			if(TimesSquareManager.hasCountdownPanel) GUICountdown.DrawCountdown(feedAlpha);
			else if(TimesSquareManager.hasFeedsPanel) GUICountdown.DrawTickerOnly(feedAlpha);
		}

		if(Render != null) {
			Render();
		}

		// The fade advances once per frame, on the repaint pass.
		if(Event.current.type == EventType.Repaint) {
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			cameraFade.DoOnGUI();
		}
	}

	#region TOOLTIP

	public static bool IsTooltipSetup() {
		return isTooltipSetup;
	}

	/// <summary>
	/// Places the tooltip below a control at (x, y) in the current group, when text is the tooltip
	/// of the control under the mouse. "NO HOVER" marks an area that shows no tooltip.
	/// </summary>
	public static void SetupToolTip(float x, float y, float width, string text) {
		if(isTooltipSetup || GUI.tooltip != text) {
			return;
		}
		isTooltipSetup = true;
		tooltipX = x;
		tooltipY = y;
		tooltipWidth = width;
		tooltipText = text;
	}

	/// <summary>
	/// Draws the tooltip inside the group that is still open.
	/// </summary>
	public static void DrawTooltipForGroup() {
		DrawTooltip(0.0f, 0.0f);
	}

	/// <summary>
	/// Draws the tooltip after the group at (x, y) closed, so it is not clipped by the group.
	/// </summary>
	public static void DrawTooltipAfterGroup(float x, float y, float width, float height) {
		DrawTooltip(x, y);
	}

	private static void DrawTooltip(float offsetX, float offsetY) {
		if(!isTooltipSetup) {
			return;
		}
		isTooltipSetup = false;
		if(tooltipText == "NO HOVER") {
			return;
		}
		float width = Mathf.Max(tooltipWidth, singleton.tooltipMinWidth);
		GUI.Label(new Rect(offsetX + tooltipX + (tooltipWidth - width) / 2.0f, offsetY + tooltipY, width, singleton.tooltipHeight), tooltipText, "tooltip");
	}

	#endregion

	#region CAMERA FADE

	public static void StartCameraFadeToBlack(float seconds, FadeFinishedFunc onDone = null, object arg = null) {
		singleton.cameraFade.StartFade(Color.black, seconds, onDone, arg);
	}

	public static void StartCameraFadeFromBlack(float seconds, FadeFinishedFunc onDone = null, object arg = null) {
		singleton.cameraFade.StartFade(new Color(0.0f, 0.0f, 0.0f, 0.0f), seconds, onDone, arg);
	}

	public static bool IsCameraFadeActive() {
		return singleton.cameraFade.IsCameraFadeActive();
	}

	#endregion

	/// <summary>
	/// Hides every panel's own HUD; draw functions added to Render still draw.
	/// </summary>
	public static void HideEntireUI() {
		isEntireUIHidden = true;
	}

	public static void RevealEntireUI() {
		isEntireUIHidden = false;
	}

	public static void TravelToSphere(int sphereId) {
		log.Trace("Travel to sphere " + sphereId);
		GUITravel.SetupDestinationPanel(sphereId);
		SphereManager.TravelToSphere(sphereId);
	}

	public static void SetFishNameLabels(bool on) {
		displayFishNameLabels = on;
		PlayerPrefs.SetInt(UserManager.DisplayNamesSetting, on ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static bool DisplayFishNameLabels() {
		return displayFishNameLabels;
	}

	public static float GetMenuHeight() {
		return singleton.menuHeight;
	}

	public static void RemoveVariantAndMakerInfo() {
		GUIGraffitiManager.RemoveVariantAndMakerInfo();
	}

	public static void StaticUpdateNetworkStatusDot(PingStatus status) {
		if(GUIActivityPanel.singleton != null) {
			GUIActivityPanel.UpdateConnectionState((int)status);
		}
	}
}
