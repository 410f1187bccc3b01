/// <summary>
/// Kind of catalogue item: a critter (server type 1) or a seabed item.
/// </summary>
public enum ItemType { CRITTER, SEABED }
