/*
 * Groups notifications by priority and shows them one level at a time. StartRendering activates
 * every notification at the lowest priority, and when the last of a level begins to be destroyed,
 * the next higher level present is activated. Add subscribes the composite to each notification's
 * OnBeingDestroyed, which drives that hand-off, while Render draws every member and hasFinished
 * reports when all are Destroyed. Notifications are dictionary keys, so each object can be added
 * only once.
 */
using System;
using System.Collections.Generic;

namespace GarleTro.Notification
{
    public class NotificationComposite
    {
        public NotificationComposite()
        {
            priorityInfo = new Dictionary<NotificationBaseObject, int>();
        }

        private Dictionary<NotificationBaseObject, int> priorityInfo;

        /// <summary>
        /// Negative priorities are rejected. Several notifications may share a priority, and they
        /// are then shown together.
        /// </summary>
        public void Add(NotificationBaseObject notification, int priority)
        {
            if (priority < 0)
                throw new System.ArgumentException("Value for priority cannot be negative");

            notification.OnBeingDestroyed += OnBeingDestroyed;
            priorityInfo.Add(notification, priority);
        }

        /// <summary>
        /// Appends one above the current highest priority, so with priorities 0 and 3 present the
        /// new notification gets 4; an empty composite starts at 0.
        /// </summary>
        public void Add(NotificationBaseObject notification)
        {
            if (priorityInfo.Count > 0)
            {
                int maxValue = -1;

                //max value in a bunch
                foreach (KeyValuePair<NotificationBaseObject, int> kvp in priorityInfo)
                {
                    if (kvp.Value > maxValue)
                        maxValue = kvp.Value;
                }

                //edge case: max value is int32.max. and we want next level priority the notification, so add the notification at the same priority
                if (maxValue == int.MaxValue)
                {
                    Add(notification, int.MaxValue);
                }
                else
                    Add(notification, maxValue + 1);
            }
            else
                Add(notification, 0);
        }

        //Handler when objects are ready. once all the notifications of the parent Notification are done, 
        //we go to the next priority level
        private void OnBeingDestroyed(NotificationBaseObject notification)
        {
            // Runs when a member enters BeingDestroyed. The next level is the smallest priority
            // strictly above this one: with levels 0, 2 and 5, the end of level 0 activates level
            // 2.
            if (PriorityLevelFinished(notification))
            {
                int priorityLevel = int.MaxValue;
                foreach (KeyValuePair<NotificationBaseObject, int> kvp in priorityInfo)
                {
                    if (kvp.Value > priorityInfo[notification] && kvp.Value < priorityLevel)
                        priorityLevel = kvp.Value;
                }

                if (priorityLevel != int.MaxValue)
                {
                    Activate(priorityLevel);
                }
            }
        }

        private bool PriorityLevelFinished(NotificationBaseObject notification)
        {
            // A level counts as finished once no other member at that priority is still
            // Initialized or Active; the calling notification itself is ignored.
            int priorityLevel = priorityInfo[notification];

            foreach (KeyValuePair<NotificationBaseObject, int> kvp in priorityInfo)
            {
                if (kvp.Value == priorityLevel && kvp.Key != notification)
                {
                    if (kvp.Key.status == NotificationStatus.Active ||
                        kvp.Key.status == NotificationStatus.Initialized)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        //get things going
        public void StartRendering()
        {
            // Activates only the lowest priority present, and later levels follow through
            // OnBeingDestroyed. Does nothing on an empty composite.
            if (priorityInfo.Count > 0)
            {
                int minValue = int.MaxValue;

                //min value in a bunch
                foreach (KeyValuePair<NotificationBaseObject, int> kvp in priorityInfo)
                {
                    if (kvp.Value < minValue)
                        minValue = kvp.Value;
                }

                if (minValue != int.MaxValue)
                {
                    Activate(minValue);
                }
            }
        }

        //Go to next priority level
        private void Activate(int level)
        {
            // Moves each still-Initialized member at that level to Active, firing its OnActive.
            // Members already past Initialized are left alone, so activating a level twice changes
            // nothing.
            foreach (KeyValuePair<NotificationBaseObject, int> kvp in priorityInfo)
            {
                if (priorityInfo[kvp.Key] == level && kvp.Key.status ==  NotificationStatus.Initialized)
                {
                    kvp.Key.SwitchToNextNotificationState();
                }
            }
        }

        //check whether composite is done showing notifications
        public bool hasFinished
        {
            // Also true for an empty composite.
            get
            {
                foreach (NotificationBaseObject notification in priorityInfo.Keys)
                {
                    if (notification.status != NotificationStatus.Destroyed)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Members that are neither Active nor BeingDestroyed draw nothing, so only the current
        /// level and those being destroyed appear.
        /// </summary>
        public void Render()
        {
            foreach (NotificationBaseObject notification in priorityInfo.Keys)
            {
                notification.Render();
            }
        }
    }
}
