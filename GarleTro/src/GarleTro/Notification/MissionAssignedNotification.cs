/*
 * A test notification built like the connection one, but its button sits at (10, 100) and is
 * labelled with the current state. Each click moves it on, once from active and once while it is
 * being destroyed.
 */
using System;
using UnityEngine;

namespace GarleTro.Notification {
	
	public class MissionAssignedNotification : NotificationBaseObject {
		
		public MissionAssignedNotification(string title, string desc)
			: base(title, desc, null, new Rect(0, 0, 0 , 0))
		{
		}
		
		public MissionAssignedNotification()
			: this(String.Empty, String.Empty)
		{
		}

		protected override void RenderActive() {
			if (GUI.Button(new Rect(10, 100, 200, 20), "MissionAssigned: Active")) {
				SwitchToNextNotificationState();
			}
		}

		protected override void RenderBeingDestroyed() {
			if (GUI.Button(new Rect(10, 100, 200, 20), "MissionAssigned: Destroying")) {
				SwitchToNextNotificationState();
			}
		}
	}
}
