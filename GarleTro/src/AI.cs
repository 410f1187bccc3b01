/// <summary>
/// Global switches of the critter AI.
/// </summary>
public static class AI
{
    /// <summary>
    /// While set, the sim makes no checks of its own: critters keep their heading, do not pick new
    /// ones and do not turn back at the habitat's edge.
    /// </summary>
    public static bool blockChecks = false;
}
