using UnityEngine;

/// <summary>
/// Tracks the player's mouse clicks on the scene and picks the critter clicked. Clicks over an area
/// registered in clickValidator belong to the GUI and are not counted as scene clicks.
/// </summary>
public class AgentInteractionManager : MonoBehaviour {

	static AgentInteractionManager singleton;

	public ClickValidator clickValidator = new ClickValidator();

	private bool playerClickedMouse = false;

	public static AgentInteractionManager Singleton {
		get { return singleton; }
	}

	void Awake() {
		singleton = this;
	}

	void Update() {
		if(Input.GetMouseButtonDown(0)) {
			Vector3 mouse = CameraManager.MousePosition;
			// Mouse positions have a bottom-left origin; GUI rectangles a top-left one.
			playerClickedMouse = clickValidator.IsValidClick(new Vector2(mouse.x, CameraManager.ScreenHeight - mouse.y));
			if(playerClickedMouse) {
				PickCritter();
			}
		} else if(!Input.GetMouseButton(0)) {
			playerClickedMouse = false;
		}
	}

	/// <summary>
	/// A scene click on a critter follows it and opens its info (which tags it), as the Follow Fish button does.
	/// </summary>
	void PickCritter() {
		Camera cam = CameraManager.GetCurrentCamera();
		RaycastHit hit;
		if(SimInstance.Instance == null || !Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane)) {
			return;
		}
		CritterInfo critter = SimInstance.Instance.critters.Find(c => c.critterCollider == hit.collider);
		if(critter != null) {
			CameraManager.SwitchToTarget(critter.critterObject, CameraType.FollowBehindCamera);
			GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTarget();
		}
	}

	/// <summary>
	/// True from a scene click until the button is released.
	/// </summary>
	public static bool hasPlayerClickedMouse() {
		return singleton != null && singleton.playerClickedMouse;
	}

	public static bool isPlayedHoldingDownMouseButton() {
		return Input.GetMouseButton(0);
	}

	/// <summary>
	/// The click went to the travel buttons, so it is not a scene click.
	/// </summary>
	public static void PlayerReleasedClickOverTravelIcons() {
		if(singleton != null) {
			singleton.playerClickedMouse = false;
		}
	}
}
