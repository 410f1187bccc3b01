/*
 * Log records stamped with local time when built, holding parsed message text, a severity and an
 * optional Unity object. The base constructor defaults the severity to Info, and each subclass
 * overwrites Type after the base constructor has run, so that order matters.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Galnenix.Events
{
    public class LogEvent
    {
        public DateTime Time { get; set; }
        public LogText Content { get; set; }
        public EventType Type { get; set; }
        public Object Context { get; set; }

        public LogEvent(string eventInfo) : this(eventInfo, null)
        {
        }

        public LogEvent(string eventInfo, Object context)
        {
            // Local time, not UTC, taken at the moment the event is constructed.
            Time = DateTime.Now;
            Type = EventType.Info;
            Context = context;
            // Splitting the message into categories and text happens inside LogText.
            Content = new LogText(eventInfo);
        }
    }

    public class WarningEvent : LogEvent
    {
        public WarningEvent(string text, Object context) : base(text, context)
        {
            // Runs after the base constructor, replacing its Info default.
            Type = EventType.Warning;
        }
    }

    public class ErrorEvent : LogEvent
    {
        public ErrorEvent(string text, Object context) : base(text, context)
        {
            Type = EventType.Error;
        }
    }

    public class SuccessEvent : LogEvent
    {
        public SuccessEvent(string text, Object context) : base(text, context)
        {
            Type = EventType.Success;
        }
    }
}
