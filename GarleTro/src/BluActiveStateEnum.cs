/// <summary>
/// What the main interface is doing: normal play or the guest click tutorial.
/// </summary>
public enum BluActiveStateEnum {
	Normal,
	GuestClickTutorial
}
