/// <summary>
/// Connection dot shown in the activity panel; UpdateConnectionState compares these as ints.
/// </summary>
public enum ConnectionState {
	Good = 0,
	OK = 1,
	Bad = 2
}
