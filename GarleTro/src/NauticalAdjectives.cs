/// <summary>
/// Adjectives for random player nicknames. RuntimeID.UserString picks two entries by index in the
/// range 0 to Length minus one, so the same word can appear twice. The array is public and
/// writable, so any change alters which names can be produced.
/// </summary>
public static class NauticalAdjectives
{
    public static string[] list = new string[]
    {
        "beautiful",
        "billowing",
        "blue",
        "briney",
        "bruny",
        "calming",
        "clear",
        "crashing",
        "crystal",
        "dark",
        "deep",
        "dripping",
        "ebbing",
        "endless",
        "fishy",
        "flowing",
        "foamy",
        "fresh",
        "moist",
        "mystic",
        "nautical",
        "oceanic",
        "peaceful",
        "placid",
        "pounding",
        "relaxing",
        "roaring",
        "rocking",
        "rocky",
        "rolling",
        "salty",
        "scary",
        "soaked",
        "spraying",
        "tempestuous",
        "tidal",
        "turbulent",
        "turquoise",
        "vast",
        "violent",
        "wavy",
        "wet",
    };
}
