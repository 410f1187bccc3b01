using UnityEngine;

public delegate void FirstDiveInStartDelegate();

/// <summary>
/// The product's app. Awake initialises the static managers and Update drives the input and the
/// event stream each frame. Once the basic data is in and the starting habitat has loaded, it sets
/// AppBase.doveIn and raises FirstDiveInStart, once per run. The server polling starts once the
/// player has dived in and the side messages are loaded, as the poll adds user notifications to
/// their list.
/// </summary>
public class ElneDexApp : AppBase
{
	public static FirstDiveInStartDelegate FirstDiveInStart;

	private static Log log = Log.GetLog(typeof(ElneDexApp).FullName);

	private bool sideMessagesLoaded = false, polling = false;

	protected override void Awake()
	{
		base.Awake();
		DatabaseManager.Init();
		MessageDisplayManager.InitOnAwake();
		SmallMessageDisplayManager.InitOnAwake();
		EventStreamManager.InitOnAwake();
		InputManager.InitInput();
		SideMessageManager.Singleton.SideMessagesLoaded += () => sideMessagesLoaded = true;
	}

	protected override void Update()
	{
		base.Update();
		InputManager.UpdateInput(Time.deltaTime);
		EventStreamManager.UpdateStreamState();
		if (doveIn && sideMessagesLoaded && !polling) {
			polling = true;
			NetworkManager.Singleton.StartPolling();
		}
		if (doveIn || RunningAsPreview()) return;

		NetworkManager network = NetworkManager.Singleton;
		if (network == null || !network.BasicDataInitialized || SphereManager.IsLoadingSphere()
			|| SphereManager.GetCurrentSphere() != network.GetStartingSphereId()) {
			return;
		}

		doveIn = true;
		log.Info("First dive-in, sphere " + SphereManager.GetCurrentSphere());
		MessageDisplayManager.ActivateMessageDisplayManager();
		SmallMessageDisplayManager.ActivateSmallMessageDisplayManager();
		if (FirstDiveInStart != null) FirstDiveInStart();
	}
}
