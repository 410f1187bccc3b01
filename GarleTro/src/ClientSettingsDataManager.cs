/*
 * Fetches client settings once the API list has loaded, keeps the whole table, and builds a lookup
 * of named script snippets from its jsEval section. It then sets inited and raises
 * ClientSettingsInited. Before that, JSEval returns false and Notifications returns an empty
 * table.
 */
using System.Collections;
using UnityEngine;

public delegate void ClientSettingsInitedDelegate();

public class ClientSettingsDataManager
{
	/// <summary>
	/// A missing key defaults to returning false, no panel and an empty script.
	/// </summary>
	class JSEvalItem
	{
		public bool returnVal;
		public string panelName;                                                    
		public string js;
		
		public JSEvalItem(Hashtable init)
		{
			returnVal = init.ContainsKey ("return") ? (bool) init ["return"] : false;
			panelName = init.ContainsKey ("panel") ? init ["panel"].ToString () : null;
			js = init.ContainsKey ("js") ? init ["js"].ToString () : string.Empty;
		}
	}
	
	public static Hashtable settings;
	
	public static bool inited = false;
	public static ClientSettingsInitedDelegate ClientSettingsInited = null;

	private static Hashtable js_eval_hash;
	private static int js_eval_log_level;
	
	/// <summary>
	/// Must run before the API finishes loading, or InitData is never triggered.
	/// </summary>
	public static void StartUp()
	{
		NetworkManager.LoadedAPI += InitData;
	}
	
	public static void InitData()
	{

		string  url = NetworkManager.GetAPIURL ("clientSettings");
		// init needed rates
		HTTP.Request request = new HTTP.Request("get", url);
		request.Send((HTTP.Request completedRequest)=>{

			if (NetworkManager.Singleton.NetworkError(completedRequest)) 
			{
				return;
			}
			settings = completedRequest.response.Object;
			if(settings == null)
			{
				Debug.LogWarning("Could not parse client settings!");
				return;
			}

			Hashtable hash_js=(Hashtable)settings["jsEval"];

			js_eval_hash=new Hashtable();
			foreach (string k in hash_js.Keys)
			{
				js_eval_hash.Add(k,new JSEvalItem((Hashtable)hash_js[k]));
			}

			// Defaults to 0. Above 0 every evaluation is logged; above 1 unknown keys are logged
			// as well.
			js_eval_log_level = settings.ContainsKey("jsEvalLogLevel") ? int.Parse(settings["jsEvalLogLevel"].ToString()) : 0;

			inited = true;
		    if (ClientSettingsInited != null)
		    {
		        ClientSettingsInited();
		    }
		});
	}

	/// <summary>
	/// Runs the named snippet in its panel when the script isn't empty and returns its configured
	/// value. Returns false before init or for an unknown key.
	/// </summary>
	public static bool JSEval(string evalKey)
	{
		if (!inited)
		{
			Debug.Log("JSEval: " + evalKey + " not found for because client_settings are not yet inited.");
			return false;
		}
		if (!js_eval_hash.ContainsKey(evalKey))
		{
			if (js_eval_log_level>1)
				Debug.Log("JSEval: " + evalKey + " not defined in client_settings.");
			return false;
		}

		JSEvalItem item=(JSEvalItem)js_eval_hash[evalKey];

		if (js_eval_log_level>0)
			Debug.Log("JSEval: " + evalKey + ":" + item.js);

		if (item.js.Length>0 )
			JSBridge.ExecuteJavascriptInPanel(item.panelName,item.js);

		return item.returnVal;
	}

	public static Hashtable Notifications()
	{
		if(!inited || settings == null)
		{
			return new Hashtable();
		}

		// Returns whatever is stored under "notifications", which may be null if the key is
		// absent.
		Hashtable notifications = (Hashtable)settings["notifications"];

		return notifications;
	}
}
