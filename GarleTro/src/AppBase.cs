using UnityEngine;

/// <summary>
/// The app object of the scene. Instance is the one that woke first or is found in the scene, or
/// a new ElneDexApp when there is none. doveIn turns true at the first dive-in, and the app counts
/// as initialized from then on.
/// </summary>
public class AppBase : MonoBehaviour
{
	public static bool doveIn = false;

	/// <summary>
	/// Set for an editor or asset preview run, which starts no services.
	/// </summary>
	public bool runningAsPreview = false;

	private static AppBase instance;
	private bool firstUpdateHappened = false;

	public static AppBase Instance {
		get {
			if (instance == null) {
				instance = Object.FindObjectOfType(typeof(AppBase)) as AppBase;
			}
			if (instance == null) {
				instance = new GameObject("ElneDexApp").AddComponent<ElneDexApp>();
			}
			return instance;
		}
	}

	protected virtual void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	protected virtual void Update()
	{
		firstUpdateHappened = true;
	}

	public bool RunningAsPreview()
	{
		return runningAsPreview;
	}

	public bool Initialized()
	{
		return doveIn;
	}

	public bool FirstUpdateHappened()
	{
		return firstUpdateHappened;
	}
}
