/// <summary>
/// Kind of collection set, from the server strings "system", "wandering", "connection" and "comingsoon".
/// </summary>
public enum CollectionSetType { System, Wanderer, Connection, ComingSoon }
