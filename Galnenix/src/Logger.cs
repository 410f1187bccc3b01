/*
 * Static entry point that records every message twice: once as a LogEvent appended to a private
 * in-memory list, and once as a Unity console message of matching severity. Each single-argument
 * overload forwards with a null context. Success has no Unity console counterpart, so it is
 * printed as an ordinary log with a "Success!: " prefix, while the stored event keeps the
 * unprefixed text.
 */
using System.Collections.Generic;
using Galnenix.Events;
using UnityEngine;

namespace Galnenix
{
    public static class Logger
    {
        /// <summary>
        /// Keeps events in call order, with the oldest at the head.
        /// </summary>
        private static readonly LinkedList<LogEvent> Events = new LinkedList<LogEvent>();

        public static void LogSuccess(string successText)
        {
            LogSuccess(successText, null);
        }

        public static void LogSuccess(string successText, Object context)
        {
            // The event is stored before the console write, so it is recorded even if that write
            // throws.
            AddLogEvent(new SuccessEvent(successText, context));
            Debug.Log("Success!: " + successText, context);
        }

        public static void LogError(string errorText)
        {
            LogError(errorText, null);
        }

        public static void LogError(string errorText, Object context)
        {
            AddLogEvent(new ErrorEvent(errorText, context));
            // With a context, selecting the entry in the Unity console highlights that object.
            Debug.LogError(errorText, context);
        }

        public static void LogWarning(string warningText)
        {
            LogWarning(warningText, null);
        }

        public static void LogWarning(string warningText, Object context)
        {
            AddLogEvent(new WarningEvent(warningText, context));
            Debug.LogWarning(warningText, context);
        }

        public static void Log(string debugText)
        {
            Log(debugText, null);
        }

        public static void Log(string debugText, Object context)
        {
            AddLogEvent(new LogEvent(debugText, context));
            Debug.Log(debugText, context);
        }

        /// <summary>
        /// All four logging paths pass through here, appending at the tail of the list.
        /// </summary>
        private static void AddLogEvent(LogEvent logEvent)
        {
            AddLast(logEvent);
        }

        private static void AddLast(LogEvent logEvent)
        {
            Events.AddLast(logEvent);
        }
    }
}
