// Stands in for uWebKit's Plugin: reads a string the web process returned; with no web process every string is empty.
namespace UWK
{
	public static class Plugin
	{
		public static string GetString(int a, int b)
		{
			return string.Empty;
		}
	}
}
