/// <summary>
/// The free swim steering.
/// </summary>
public class SwimFree : SteeringBase
{
    /// <summary>
    /// While set (a fishplosion), no critter is added to the sim: the waiting ones come once it is lifted.
    /// </summary>
    public static bool forceMe = false;
}
