using UnityEngine;

public enum SystemLevel { Low, Medium, High }

/// <summary>
/// Sorts the machine into a tier from its video memory and processor count. The tier picks the
/// per-sphere population limits.
/// </summary>
public static class SystemSpec
{
	public static SystemLevel sysLevel = SystemLevel.Medium;

	private static Log log = Log.GetLog(typeof(SystemSpec).FullName);

	public static void Setup()
	{
		int videoMemory = SystemInfo.graphicsMemorySize;
		int processors = System.Environment.ProcessorCount;
		if (videoMemory < 256 || processors < 2) {
			sysLevel = SystemLevel.Low;
		} else if (videoMemory < 512 || processors < 4) {
			sysLevel = SystemLevel.Medium;
		} else {
			sysLevel = SystemLevel.High;
		}
		log.Info("System level " + sysLevel + " (" + videoMemory + " MB video memory, " + processors + " processors) at " + StartupObject.ElapsedMilliseconds + " ms");
	}
}
