// Stands in for the Google Analytics helper: logs each event instead of sending it.
using UnityEngine;

public static class GoogleAnalytics
{
	static string account;

	public static void Init(string accountCode, string webRoot)
	{
		account = accountCode;
		Debug.Log("GoogleAnalytics " + accountCode + " for " + webRoot);
	}

	public static void Event(params string[] args)
	{
		Debug.Log("GoogleAnalytics event (" + account + "): " + string.Join(" / ", args));
	}
}
