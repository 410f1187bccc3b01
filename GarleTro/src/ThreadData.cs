/// <summary>
/// Holds a start and end index pair that is set once at construction.
/// </summary>
public class ThreadData {

	public int start;
	public int end;

	public ThreadData(int s, int e)
	{
		start = s;
		end = e;
	}
}
