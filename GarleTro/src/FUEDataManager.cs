/*
 * Loads first-use data from a bundled JSON resource, then replaces it with server data when the
 * server returns a Hashtable, and fetches roamer data for the starting sphere. InitData runs when
 * the API is loaded. CheckInited sets the shared static inited flag at most once, when fueData has
 * an "ownedvariants" key or after a 20-second fallback, then asks NetworkManager to recheck
 * completion. Until then, BasicDataBlocker holds back the basic-data check.
 */
using UnityEngine;
using System.Collections;

public class FUEDataManager : MonoBehaviour {
    //store data about tothe FUE in an easily accessable static location
    public static Hashtable fueData = null;
    public static ArrayList roamerData;
    public static bool inited = false;
    //INITALIZATION

    void Start() {
        NetworkManager.LoadedAPI += InitData;
        NetworkManager.BasicDataBlocker += BasicDataBlocker;
    }
    private void BasicDataBlocker(ref bool passed)
    {
        Log.Main.Trace("BasicDataBlocker:FUE Data loaded:" + inited);
        // Only ever clears passed, so a false set by another handler is never undone here.
        if(!inited)
        {
            passed = inited;
            //wait!
        }
    }
    private void InitData() {
        TextAsset txtAssetFueData = (TextAsset)Resources.Load("JSONData/fue_data", typeof(TextAsset));
        
        bool tobv_parse_succeeded = false;
        fueData = JSON.JsonDecode(txtAssetFueData.text, ref tobv_parse_succeeded) as Hashtable;
        // On a parse failure no fallback timer starts, so only data holding "ownedvariants" can
        // set inited.
        if (!tobv_parse_succeeded)
        {
            fueData = null;
            Log.Main.Error("FUE DATA CORRUPT!");
        }
        else
        {
            StartCoroutine(ForceInit());
        }
        HTTP.Request r = new HTTP.Request("get", NetworkManager.GetAPIURL("fuedata", null, null, null));
        r.Send((request) => {
            if (NetworkManager.Singleton.NetworkError(request, false))
                return;
            // Overwrites the bundled data; a non-Hashtable response keeps the current fueData.
            Hashtable serverFueData = request.response.Object as Hashtable;

            if(serverFueData == null) {
                Log.Main.Warning("Could not parse fue data!");
                return;
            }
            fueData = serverFueData;

            CheckInited();
        });

        StartCoroutine(GetRoamers());
    }
    private void CheckInited(bool force = false)
    {
        if(inited)
            return;
        // force skips the key check, so the 20-second fallback completes even without usable data.
        if (force || (fueData != null && fueData.ContainsKey("ownedvariants")))
        {

            inited = true;
            NetworkManager.Singleton.CheckForBasicDataComplete();
        }
    }
    IEnumerator ForceInit()
    {
        yield return new WaitForSeconds(20);
        CheckInited(true);
    }
    IEnumerator GetRoamers() {
       

        // Polls every quarter second until the starting sphere id is known.
        while (NetworkManager.Singleton.GetStartingSphereId() == -1) {
            yield return new WaitForSeconds(0.25f);
        }
        NetworkManager.Singleton.RequestVisitor(NetworkManager.Singleton.GetStartingSphereId(), false, 20, VisitorsReceived);
    }

    void VisitorsReceived(int sphere_id, string json_text)
    {
        var j = JSON.JsonDecode(json_text);
        roamerData = (ArrayList)j;
        // A roamer response can finish initialization if fueData already holds "ownedvariants".
        CheckInited();
        
    }
}
