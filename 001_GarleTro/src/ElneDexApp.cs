using UnityEngine;

public delegate void FirstDiveInStartDelegate();

/// <summary>
/// The product's app. Awake initialises the static managers and Update drives the input and the
/// event stream each frame. Once the basic data is in and the starting habitat has loaded, it sets
/// AppBase.doveIn, starts the server polling and raises FirstDiveInStart, once per run.
/// </summary>
public class ElneDexApp : AppBase
{
	public static FirstDiveInStartDelegate FirstDiveInStart;

	private static Log log = Log.GetLog(typeof(ElneDexApp).FullName);

	protected override void Awake()
	{
		base.Awake();
		DatabaseManager.Init();
		MessageDisplayManager.InitOnAwake();
		SmallMessageDisplayManager.InitOnAwake();
		EventStreamManager.InitOnAwake();
		InputManager.InitInput();
	}

	protected override void Update()
	{
		base.Update();
		InputManager.UpdateInput(Time.deltaTime);
		EventStreamManager.UpdateStreamState();
		if (doveIn || RunningAsPreview()) return;

		NetworkManager network = NetworkManager.Singleton;
		if (network == null || !network.BasicDataInitialized || SphereManager.IsLoadingSphere()
			|| SphereManager.GetCurrentSphere() != network.GetStartingSphereId()) {
			return;
		}

		doveIn = true;
		log.Info("First dive-in, sphere " + SphereManager.GetCurrentSphere());
		network.StartPolling();
		MessageDisplayManager.ActivateMessageDisplayManager();
		SmallMessageDisplayManager.ActivateSmallMessageDisplayManager();
		if (FirstDiveInStart != null) FirstDiveInStart();
	}
}
