/*
 * Severity kinds that each log event class sets as its Type.
 */
using System;

namespace Galnenix
{
    [Serializable]
    public enum EventType
    {
        Info,
        Warning,
        Error,
        Success
    }
}
