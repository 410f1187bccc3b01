/*
 * Asks the game server whether this build must or may update. VersionCheck sends the update group,
 * version and build id to the "versionCheck" URL of the API index and raises
 * VersionCheckResultChanged with the answer, or with null when the request fails. A required
 * update, or an optional one while surfaceOptionalUpgrades is on, is shown to the user.
 */
using UnityEngine;
using System;
using System.Collections;

namespace CalraTia {
	public enum UpdateType { None, Optional, Required }

	public delegate void VersionCheckResultChangedDelegate(VersionCheckResult result);

	public class UpdateManager : SingletonBehaviour<UpdateManager>
	{
		static UpdateManager()
		{
			IsCreateInstance = true;
		}

		private static Log log = Log.GetLog(typeof(UpdateManager).FullName);

		public VersionCheckResultChangedDelegate VersionCheckResultChanged;
		public bool surfaceOptionalUpgrades = true;

		private VersionCheckResult shownResult = null;

		public static UpdateManager Singleton {
			get { return Instance; }
		}

		public void VersionCheck(string updateGroup, string version, string buildId)
		{
			string url = NetworkManager.GetAPIURL("versionCheck");
			if (url == null) {
				RaiseResult(null);
				return;
			}
			url += "?group=" + Uri.EscapeDataString(updateGroup) + "&version=" + Uri.EscapeDataString(version)
				+ "&build=" + Uri.EscapeDataString(buildId);
			log.Trace("Version check: " + url);

			HTTP.Request versionRequest = new HTTP.Request("get", url);
			versionRequest.Send((HTTP.Request request) => {
				Hashtable response = null;
				if (!NetworkManager.Singleton.NetworkError(request, false)) {
					response = request.response.Object;
				}
				if (response == null) {
					RaiseResult(null);
					return;
				}
				VersionCheckResult result = new VersionCheckResult();
				result.updateType = ParseUpdateType(response["updateType"]);
				result.updateMessage = response["updateMessage"] as string;
				result.updateURL = response["updateURL"] as string;
				result.installURL = response["installURL"] as string;
				result.installFile = response["installFile"] as string;
				result.isDownloadable = response["isDownloadable"].LoadAsBool();
				RaiseResult(result);
			});
		}

		/// <summary>
		/// Accepts the type as a name ("none", "optional", "required") or as its number.
		/// </summary>
		private static UpdateType ParseUpdateType(object value)
		{
			string name = value as string;
			if (name != null) {
				foreach (UpdateType t in Enum.GetValues(typeof(UpdateType))) {
					if (string.Equals(t.ToString(), name, StringComparison.OrdinalIgnoreCase)) return t;
				}
			}
			return (UpdateType)value.LoadAsInt();
		}

		private void RaiseResult(VersionCheckResult result)
		{
			if (result == null) {
				log.Warning("Version check failed");
			} else {
				log.Info(result.ToString());
				if (result.updateType == UpdateType.Required
					|| (result.updateType == UpdateType.Optional && surfaceOptionalUpgrades)) {
					shownResult = result;
					GUIStateManager.OpenUpdateMessage();
				}
			}
			if (VersionCheckResultChanged != null) VersionCheckResultChanged(result);
		}

		/// <summary>
		/// Compares dotted versions part by part as numbers; missing parts count as 0, so "2.0" meets
		/// "2.0.0" and "1.10" meets "1.9".
		/// </summary>
		public static bool ServerMeetsMinimumRequirements(string serverVersion, string minVersion)
		{
			if (serverVersion == null) return false;
			if (minVersion == null) return true;
			string[] server = serverVersion.Split('.');
			string[] min = minVersion.Split('.');
			for (int i = 0; i < Math.Max(server.Length, min.Length); i++) {
				int s = i < server.Length ? LeadingNumber(server[i]) : 0;
				int m = i < min.Length ? LeadingNumber(min[i]) : 0;
				if (s != m) return s > m;
			}
			return true;
		}

		private static int LeadingNumber(string part)
		{
			int n = 0;
			foreach (char c in part.Trim()) {
				if (c < '0' || c > '9') break;
				n = n * 10 + (c - '0');
			}
			return n;
		}

		void OnGUI()
		{
			if (shownResult == null || !GUIStateManager.isUpdateMessageVisible) return;
			bool required = shownResult.updateType == UpdateType.Required;
			Rect box = new Rect(CameraManager.ScreenWidth / 2f - 200f, CameraManager.ScreenHeight / 2f - 100f, 400f, 200f);
			string text = (shownResult.updateMessage != null ? shownResult.updateMessage : "An update is available.")
				+ (shownResult.updateURL != null ? "\n" + shownResult.updateURL : "");
			GUI.Label(new Rect(box.x, box.y, box.width, box.height - 40f), text);
			if (GUI.Button(new Rect(box.x + box.width / 2f - 50f, box.y + box.height - 35f, 100f, 30f), required ? "Quit" : "OK")) {
				shownResult = null;
				GUIStateManager.CloseUpdateMessage();
				if (required) GUIStateManager.QuitApp();
			}
		}
	}
}
