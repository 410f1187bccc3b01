/*
 * Extension methods that let any Unity object call the Logger methods directly, as in
 * this.Log("msg"). The receiver is ignored rather than used as the context. The two-argument forms
 * pass a context only when one is given explicitly, and the one-argument forms log with a null
 * context.
 */
using UnityEngine;

namespace Galnenix
{
    public static class UnityObjectExtension
    {
        /// <summary>
        /// To link the entry to the calling object, pass it explicitly, as in gameObject.Log(msg,
        /// gameObject).
        /// </summary>
        public static void Log(this Object unityObject, string message, Object context)
        {
            Logger.Log(message, context);
        }

        /// <summary>
        /// The calling object is not attached, so the console entry has no linked object.
        /// </summary>
        public static void Log(this Object unityObject, string message)
        {
            Logger.Log(message);
        }

        public static void LogWarning(this Object unityObject, string message, Object context)
        {
            Logger.LogWarning(message, context);
        }

        public static void LogWarning(this Object unityObject, string message)
        {
            Logger.LogWarning(message);
        }

        public static void LogError(this Object unityObject, string message, Object context)
        {
            Logger.LogError(message, context);
        }

        public static void LogError(this Object unityObject, string message)
        {
            Logger.LogError(message);
        }

        /// <summary>
        /// Takes Logger's success path, so the console shows the "Success!: " prefix.
        /// </summary>
        public static void LogSuccess(this Object unityObject, string message, Object context)
        {
            Logger.LogSuccess(message, context);
        }

        public static void LogSuccess(this Object unityObject, string message)
        {
            Logger.LogSuccess(message);
        }
    }
}
