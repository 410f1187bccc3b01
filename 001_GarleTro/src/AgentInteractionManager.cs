using UnityEngine;

/// <summary>
/// Tracks the player's mouse clicks on the scene. Clicks over an area registered in clickValidator
/// belong to the GUI and are not counted as scene clicks.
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
		} else if(!Input.GetMouseButton(0)) {
			playerClickedMouse = false;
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
