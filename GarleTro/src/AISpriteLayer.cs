/// <summary>
/// Z index layers of the click areas that AgentInteractionManager tests against.
/// </summary>
public enum AISpriteLayer {
	GUI
}
