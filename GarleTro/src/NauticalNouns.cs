/// <summary>
/// Nouns that form the last part of the random nickname built in RuntimeID.UserString. One entry is
/// picked uniformly by index.
/// </summary>
public static class NauticalNouns
{
    public static string[] list = new string[]
    {
        "backwash",
        "billow",
        "breaker",
        "brim",
        "cap",
        "crest",
        "monsoon",
        "ocean",
        "ripple",
        "riptide",
        "roller",
        "sailor",
        "sea",
        "shore",
        "spume",
        "surf",
        "swell",
        "tide",
        "trough",
        "tsunami",
        "undercurrent",
        "undertow",
        "wave",
        "whitecap",
    };
}
