using System.Collections.Generic;

/// <summary>
/// Gives each parent group name (a species family's url key) a stable id for this run, so items
/// sharing a parent school together. Init clears the table; ids start at 1, and an empty name is 0.
/// </summary>
public static class ParentDataManager
{
	private static Dictionary<string, int> parentIDs = new Dictionary<string, int>();

	public static void Init()
	{
		parentIDs.Clear();
	}

	public static int GetParentIDForName(string urlKey)
	{
		if (string.IsNullOrEmpty(urlKey)) return 0;
		int id;
		if (!parentIDs.TryGetValue(urlKey, out id)) {
			id = parentIDs.Count + 1;
			parentIDs[urlKey] = id;
		}
		return id;
	}
}
