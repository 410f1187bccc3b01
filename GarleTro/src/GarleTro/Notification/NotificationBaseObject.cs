/*
 * Base for a notification that steps through the NotificationStatus values in declaration order,
 * one step per SwitchToNextNotificationState call, and draws itself only while Active or
 * BeingDestroyed. Each step fires the matching handler; that handler is how a
 * NotificationComposite learns that a notification is leaving, so it can activate the next
 * priority level. Subclasses supply the two render methods.
 */
using UnityEngine;
using System;

namespace GarleTro.Notification
{
    public delegate void NotificationStatusEventHandler(NotificationBaseObject notification);
    /**
     * @brief The base notification object that deals only with rendering the notification
     **/
    public abstract class NotificationBaseObject
    {
        public string title;
        public string description;
        public Texture primaryIcon;
        public Rect position;

        protected NotificationStatus _status;
        //All Notifications must have these delegates, as the composite depends on it
        public NotificationStatusEventHandler OnActive;
        public NotificationStatusEventHandler OnDestroyed;
        public NotificationStatusEventHandler OnBeingDestroyed;

        protected abstract void RenderActive();
        protected abstract void RenderBeingDestroyed();

        protected NotificationBaseObject(string title, string desc, Texture icon, Rect position)
        {
            this.title = title;
            this.description = desc;
            this.primaryIcon = icon;
            this.position = position;
            this._status = NotificationStatus.Initialized;
        }

        public NotificationStatus status
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Advances to the next declared enum value and does nothing at the last one. Entering
        /// Active, BeingDestroyed or Destroyed fires that state's handler if one is attached;
        /// entering any other value fires nothing.
        /// </summary>
        public void SwitchToNextNotificationState()
        {

            //check if Destroyed is the last element in the enum.
            int nextState = ((int)status) + 1;
            if (nextState < System.Enum.GetNames(typeof(NotificationStatus)).Length)
            {
                this._status = (NotificationStatus)nextState;
                //fire the appropriate event
                switch (_status)
                {
                    case NotificationStatus.Active:
                        if (OnActive != null)
                            OnActive(this);
                        break;

                    case NotificationStatus.BeingDestroyed:
                        if (OnBeingDestroyed != null)
                            OnBeingDestroyed(this);
                        break;

                    case NotificationStatus.Destroyed:
                        if (OnDestroyed != null)
                            OnDestroyed(this);
                        break;
                }
            }
        
        }

        /// <summary>
        /// Any other status draws nothing.
        /// </summary>
        public virtual void Render()
        {
            switch (status)
            {
                case NotificationStatus.Active:
                    RenderActive();
                    break;

                case NotificationStatus.BeingDestroyed:
                    RenderBeingDestroyed();
                    break;
            }
        }
    }
}
