/// <summary>
/// Message priority; the values are the server's priority numbers, and a higher one is shown first.
/// </summary>
public enum MessagePriorityLevel { }
