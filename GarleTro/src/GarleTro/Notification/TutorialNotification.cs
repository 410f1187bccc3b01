/*
 * A test notification whose button sits at (10, 200). Clicking it in the active state, and again
 * in the being-destroyed state, steps it through its states.
 */
using System;
using UnityEngine;

namespace GarleTro.Notification {
	
	public class TutorialNotification : NotificationBaseObject {
		
		public TutorialNotification(string title, string desc)
			: base(title, desc, null, new Rect(0, 0, 0 , 0))
		{
		}
		
		public TutorialNotification()
			: this(String.Empty, String.Empty)
		{
		}

		protected override void RenderActive() {
			if (GUI.Button(new Rect(10, 200, 200, 20), "Tutorial: Active")) {
				SwitchToNextNotificationState();
			}
		}

		protected override void RenderBeingDestroyed() {
			if (GUI.Button(new Rect(10, 200, 200, 20), "Tutorial: Destroying")) {
				SwitchToNextNotificationState();
			}
		}
	}
}
