using System.Collections.Generic;

/// <summary>
/// Keeps the latest size of the app's tracked collections. Every reportInterval seconds it calls
/// MemoryTrackingDelegates, whose handlers track their collections again, and logs each size.
/// </summary>
public static class MemoryManager
{
	public static GenericDelegate MemoryTrackingDelegates;
	public static float reportInterval = 300f;

	private static Log log = Log.GetLog(typeof(MemoryManager).FullName);
	private static SortedDictionary<string, int[]> tracked = new SortedDictionary<string, int[]>();
	private static bool reportScheduled = false;

	public static void TrackArray(string name, int capacity, int count)
	{
		tracked[name] = new int[] { capacity, count };
		if (!reportScheduled) {
			reportScheduled = true;
			TimingManager.setTimeout(reportInterval, Report);
		}
	}

	public static void TrackHashtable(string name, int count)
	{
		TrackArray(name, count, count);
	}

	private static void Report()
	{
		reportScheduled = false;
		if (MemoryTrackingDelegates != null) MemoryTrackingDelegates();
		foreach (KeyValuePair<string, int[]> entry in tracked) {
			log.Trace(entry.Key + ": " + entry.Value[1] + " of " + entry.Value[0]);
		}
	}
}
