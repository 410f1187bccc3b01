/*
 * A notification with empty texts, no icon and a default rect whose render hooks do nothing. It
 * therefore draws nothing and never advances its own state.
 */
using System;

namespace GarleTro.Notification {
	
	public class MissionCompletedNotification : NotificationBaseObject {
		
		public MissionCompletedNotification(string title, string desc)
			: base(title, desc, null, new UnityEngine.Rect())
		{
		}
		
		public MissionCompletedNotification()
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
