using UnityEngine;

public delegate void FirstDiveInStartDelegate();

/// <summary>
/// The product's app. Once the basic data is in and the starting habitat has loaded, it sets
/// AppBase.doveIn and raises FirstDiveInStart, once per run.
/// </summary>
public class ElneDexApp : AppBase
{
	public static FirstDiveInStartDelegate FirstDiveInStart;

	private static Log log = Log.GetLog(typeof(ElneDexApp).FullName);

	protected override void Update()
	{
		base.Update();
		if (doveIn || RunningAsPreview()) return;

		NetworkManager network = NetworkManager.Singleton;
		if (network == null || !network.BasicDataInitialized || SphereManager.IsLoadingSphere()
			|| SphereManager.GetCurrentSphere() != network.GetStartingSphereId()) {
			return;
		}

		doveIn = true;
		log.Info("First dive-in, sphere " + SphereManager.GetCurrentSphere());
		if (FirstDiveInStart != null) FirstDiveInStart();
	}
}
