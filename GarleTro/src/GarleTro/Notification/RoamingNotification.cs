/*
 * The same empty shell as the mission-completed notification: empty texts, no icon, a default
 * rect, and render hooks that neither draw nor change state.
 */
using System;

namespace GarleTro.Notification {
	
	public class RoamingNotification : NotificationBaseObject {
		
		public RoamingNotification(string title, string desc)
			: base(title, desc, null, new UnityEngine.Rect())
		{
		}
		
		public RoamingNotification()
			: this(String.Empty, String.Empty)
		{
		}
		
		protected override void RenderActive()
		{
		}
		
		protected override void RenderBeingDestroyed()
		{
		}
	}
}
