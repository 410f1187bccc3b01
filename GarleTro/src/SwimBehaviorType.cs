/// <summary>
/// The swim behaviour a critter is in.
/// </summary>
public enum SwimBehaviorType
{
    SWIM_FREE
}
