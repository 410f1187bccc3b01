/// <summary>
/// Sphere ids with special handling: the whale sphere (its cinematic, migration and World Ocean Day
/// travel) and the zen sphere.
/// </summary>
public enum SphereIndex
{
	WHALE = 15,
	ZEN = 16
}
