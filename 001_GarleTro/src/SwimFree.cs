/// <summary>
/// The free swim steering.
/// </summary>
public class SwimFree : SteeringBase
{
    /// <summary>
    /// While set, every critter stays in free swim: behaviour switches are held off.
    /// </summary>
    public static bool forceMe = false;
}
