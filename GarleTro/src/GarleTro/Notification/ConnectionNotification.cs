/*
 * A test notification with empty texts, no icon and an empty rect. In both its active and its
 * being-destroyed states it draws a button at (10, 10), and a click advances it to its next state.
 */
using System;
using UnityEngine;

namespace GarleTro.Notification {
	
	public class ConnectionNotification : NotificationBaseObject {

		public ConnectionNotification(string title, string desc)
			: base(title, desc, null, new Rect(0, 0, 0 , 0))
		{
		}
		
		public ConnectionNotification()
			: this(String.Empty, String.Empty)
		{
		}

		protected override void RenderActive() {
			if (GUI.Button(new Rect(10, 10, 200, 20), "Connection: Active")) {
				SwitchToNextNotificationState();
			}
		}

		protected override void RenderBeingDestroyed() {
			if (GUI.Button(new Rect(10, 10, 200, 20), "Connection: Destroying")) {
				SwitchToNextNotificationState();
			}
		}
	}
}
