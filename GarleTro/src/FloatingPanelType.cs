/// <summary>
/// Which panel GUIFloatingPanel draws.
/// </summary>
public enum FloatingPanelType {
	Settings,
	About,
	Invite,
	Photo,
	CreditHelp,
	PanelLoadingHelp,
	FacebookConnect
}
