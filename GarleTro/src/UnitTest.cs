/*
 * A test screen. Start queues four test notifications in a NotificationComposite, two added with 0
 * and two with 1, and registers the queue. OnGUI then has NewNotificationManager draw them on
 * every GUI pass.
 */
using UnityEngine;
using GarleTro.Notification;


public class UnitTest : MonoBehaviour {
	
	public UnitTest() {
	}
	void Start () {
		NotificationComposite queue = new NotificationComposite();
		queue.Add(new ConnectionNotification(), 0);
		queue.Add(new MissionAssignedNotification(), 0);
		queue.Add(new XPNotification(), 1);
		queue.Add(new TutorialNotification(), 1);
		
		NewNotificationManager.Register(queue);
	}
	
	void OnGUI () {
		NewNotificationManager.Render();
	}
}
