/// <summary>
/// Kind of event-stream object.
/// </summary>
public enum EventStreamType { Cinematic, GlobalObjective, NewVariant, Roaming, StartCinematic }
