/*
 * Checks whether the server can be reached and shows the result as a status light. Checking starts
 * only once the API configuration has loaded. From then on it repeats every ten seconds. Each
 * check requests the status endpoint and sorts the outcome by network error and response time into
 * Good, Slow or Failed.
 */
using UnityEngine;

using HTTP;

public class NetworkMonitor : MonoBehaviour
{
	#region initialization and update
    static Log log = Log.GetLog(typeof(NetworkMonitor).FullName);
	
	void Awake()
	{
        log.Trace("awakening");
	}

	void Start()
	{
        log.Trace("starting");

        //make sure network monitoring does NOT start until we have loaded the API config information
        NetworkManager.LoadedAPI += StartUpMonitor;
    }

    void StartUpMonitor()
    {
        MonitorNetwork();
    }

    void OnDestroy()
    {
        log.Trace("destroying");
        NetworkManager.LoadedAPI -= StartUpMonitor;
    }

	void Update()
	{
	}

    #endregion

    //-----
    #region network monitoring and info
    private const float networkPingCycleTime = 10;

    public const float greenMillsThreshold = 1000f;
    public const float yellowMillsThreshold = 5000f;

    //mills...
    public static void MonitorNetwork()
    {
        // A null URL means the status endpoint cannot be resolved yet, so the check is rescheduled
        // instead of abandoned.
        string url = NetworkManager.GetAPIURL("status");
        if (url == null)
        {
            log.Warning("Could not get status url, retrying.");
            TimingManager.setTimeout(networkPingCycleTime, MonitorNetwork);
            return;
        }

        Request request = new Request("get", url);
        // The callback always reschedules the next check before it classifies the result, so the
        // cycle keeps running whatever the outcome.
        request.Send((r) => {

            //set timeout for next cycle...
            TimingManager.setTimeout(networkPingCycleTime, MonitorNetwork);

            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                GUIMasterManager.StaticUpdateNetworkStatusDot(PingStatus.Failed);
            }
            else if (request.responseTime > yellowMillsThreshold)
            {
                GUIMasterManager.StaticUpdateNetworkStatusDot(PingStatus.Failed);
            }
            else if (request.responseTime > greenMillsThreshold)
            {
                GUIMasterManager.StaticUpdateNetworkStatusDot(PingStatus.Slow);
            }
            else
            {
                GUIMasterManager.StaticUpdateNetworkStatusDot(PingStatus.Good);
            }
        });
    }
    #endregion
}
