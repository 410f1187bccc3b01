/// <summary>
/// Size class of a species; UNKNOWN until set.
/// </summary>
public enum SpeciesSize { UNKNOWN, LARGE, HUGE }
