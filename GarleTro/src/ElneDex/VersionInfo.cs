using System;
using UnityEngine;

namespace ElneDex
{
	public class VersionInfo
	{
		public static string Version = "2.1";
		public static string MinAllowedServerVersion = "2.0.0";
		
		public static string GetBuildID()
		{
			return StartupObject.singleton.gitVersionString;
		}

		public static string UserAgentString()
		{
			// Built from the version, build id, operating system and Unity version, for example
			// "ElneDex/2.1 (...) Unity/...".
			return "ElneDex/" + Version + " (" + GetBuildID () + "; " + SystemInfo.operatingSystem + ") Unity/" + Application.unityVersion;
		}
	}
}
