/// <summary>
/// Lazily creates and caches identity values: a GUID for this run, a client token kept in
/// PlayerPrefs so it survives restarts, a random nickname, and a server name read from
/// NetworkManager.apiBaseURL. Each property builds its value on first read and returns the cached
/// value afterwards.
/// </summary>
public static class RuntimeID
{
	private static System.Guid instance;

	public static System.Guid Get
	{
		get
		{
			if (needsIniting)
			{
				needsIniting = false;
				instance = System.Guid.NewGuid();

				// needsIniting is cleared before this line, so the nested read of Get returns
				// instance instead of creating another GUID.
				Log.Main.Trace("RuntimeID : Created guid " + Get.ToString());
			}
			return instance;
		}
	}

	private static string userString;

	private static string clientToken;
	public static string ClientToken
	{
		get
		{
			// PlayerPrefs is read only once per run, and a missing or empty stored token is
			// replaced by a new GUID.
			if (clientToken == null)
			{
				// Retrieve cookie
				clientToken = UnityEngine.PlayerPrefs.GetString("ClientToken");
				if (string.IsNullOrEmpty(clientToken))
				{
					// Cookie didn't yet exist, so save a new one
					clientToken = System.Guid.NewGuid().ToString();
					UnityEngine.PlayerPrefs.SetString("ClientToken", clientToken);
				}
			}
			return clientToken;
		}
	}

	public static string UserString
	{
		get
		{
			// Create a random string if the instance doesn't exist.
			if (userString == null)
			{
				var rand = new System.Random();
				int a1 = rand.Next(0, NauticalAdjectives.list.Length);
				int a2 = rand.Next(0, NauticalAdjectives.list.Length);
				int n1 = rand.Next(0, NauticalNouns.list.Length);
				
				// With indices 2, 30 and 22 this gives "blue-salty-wave".
				userString = NauticalAdjectives.list[a1] + "-" + NauticalAdjectives.list[a2] + "-" + NauticalNouns.list[n1];
			}
			return userString;
		}
	}
	public static string ServerName
	{
		get
		{
			string ret = "local";
			
			string url = NetworkManager.apiBaseURL;
			// Captures the text between "//" and the first following dot, which is the first host
			// label. A host beginning with "eu." yields "eu". Without such a match the result
			// stays "local".
			var regex = new System.Text.RegularExpressions.Regex(@"//([^.]+)\.");
			var match = regex.Match(url);
			if (match.Success)
			{
				var group = match.Groups[1];
				ret = group.Value;
			}

			return ret;
		}
	}

	private static bool needsIniting = true;
}
