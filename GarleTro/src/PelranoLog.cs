/*
 * Three developer log helpers each fetch their own named Log on first use and write the argument's
 * ToString at debug level; LogEditor sends the object to Unity's console.
 */
using UnityEngine;
using CalraTia;


public class PelranoLog
{
	private static Log scottLog = null;
	private static Log benLog = null;
	private static Log eyalLog = null;

	public static void Scott(object thing)
	{
		if (scottLog == null)
			scottLog = Log.GetLog("devlog_one");

		scottLog.Debug(thing.ToString());
	}
	
	public static void Ben(object thing)
	{
		if (benLog == null)
			benLog = Log.GetLog("devlog_two");
		
		benLog.Debug(thing.ToString());
	}
	
	public static void Eyal(object thing)
	{
		if (eyalLog == null)
			eyalLog = Log.GetLog("devlog_three");
		
		eyalLog.Debug(thing.ToString());
	}
	public static void LogEditor(object log) {
		Debug.Log(log);
	}
		
}
