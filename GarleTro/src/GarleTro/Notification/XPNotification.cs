/*
 * A test notification with its button at (200, 200). Each click, in the active or the
 * being-destroyed state, advances it to its next state.
 */
using System;
using UnityEngine;

namespace GarleTro.Notification {
	
	public class XPNotification : NotificationBaseObject {
		
		public XPNotification(string title, string desc)
			: base(title, desc, null, new Rect(0, 0, 0 , 0))
		{
		}
		
		public XPNotification()
			: this(String.Empty, String.Empty)
		{
		}

		protected override void RenderActive() {
			if (GUI.Button(new Rect(200, 200, 200, 20), "XP: Active")) {
				SwitchToNextNotificationState();
			}
		}

		protected override void RenderBeingDestroyed() {
			if (GUI.Button(new Rect(200, 200, 200, 20), "XP: Destroying")) {
				SwitchToNextNotificationState();
			}
		}
	}
}
