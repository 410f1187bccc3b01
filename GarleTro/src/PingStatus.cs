/// <summary>
/// Network health measured by NetworkMonitor; the values match GUIActivityPanel's connection
/// states (0 good, 1 OK, anything else bad).
/// </summary>
public enum PingStatus {
	Good = 0,
	Slow = 1,
	Failed = 2
}
