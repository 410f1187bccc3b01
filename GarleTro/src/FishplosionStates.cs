/// <summary>
/// Steps of the fishplosion finale.
/// </summary>
public enum FishplosionStates { Nothing, ComingTogether, Fishplosion }
