/*
 * Holds the outcome of an update check, including its type, the message for the user, the download
 * locations and whether the update is downloadable.
 */
using UnityEngine;
using System;

namespace CalraTia {
	public class VersionCheckResult
	{
		public UpdateType		updateType;
		public string			updateMessage;
		public	string			updateURL;
		public string			installURL;
		public string			installFile;
		public bool				isDownloadable;
		
		/// <summary>
		/// Builds a multi-line text with the update type, message and update URL, printing [null]
		/// for missing strings and Unknown for unlisted types.
		/// </summary>
		public override string ToString ()
		{
			string s = "Update Type: ";
			switch (updateType)
			{
				case UpdateType.None:
					s += "None\n";
					break;
				case UpdateType.Optional:
					s += "Optional\n";
					break;
				case	UpdateType.Required:
					s += "Required\n";
					break;
				default:
					s += "Unknown\n";
					break;
			}
			s += "Update Message:\n";
			s += updateMessage != null ? updateMessage : "[null]";
			s += "\n\nUpdate URL: " + (updateURL != null ? updateURL : "[null]");
			s += "\n";
			return s;
		}
	}
}
