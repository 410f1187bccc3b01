/*
 * Static methods forward to one lazily created instance that holds a first-in-first-out queue and
 * the composite now showing. Register only enqueues, and starting and drawing happen only inside
 * Render.
 */
using System.Collections.Generic;

namespace GarleTro.Notification
{
	public class NewNotificationManager
	{
		private Queue<NotificationComposite> notificationComposites;

		private NotificationComposite currentComposite;

		private static NewNotificationManager _instance;

		private NewNotificationManager() {
			notificationComposites = new Queue<NotificationComposite>();
			currentComposite = null;
		}

		private static NewNotificationManager Instance
		{
			get
			{
				if (_instance == null) {
					_instance = new NewNotificationManager();
				}
				return _instance;
			}
		}

		private void _Render() {
			if (notificationComposites.Count > 0) {
				// A finished composite is replaced only when another is waiting. Otherwise it
				// stays current and is skipped below.
				if (currentComposite == null || currentComposite.hasFinished) {
					currentComposite = notificationComposites.Dequeue();
					currentComposite.StartRendering();
				}
			}

			// A composite dequeued above is started and then drawn within the same call.
			if (currentComposite != null && !currentComposite.hasFinished) {
				currentComposite.Render();
			}
		}

		private void _Register(NotificationComposite notification) {
			// Null composites are dropped without error.
			if (notification != null) {
				notificationComposites.Enqueue (notification);
			}
		}

		public static void Render() {
			Instance._Render();
		}

		public static void Register(NotificationComposite composite) {
			Instance._Register (composite);
		}

		public static void Register(NotificationBaseObject notification) {
			NotificationComposite composite = new NotificationComposite ();
			composite.Add (notification);

			Register (composite);
		}
	}
}
