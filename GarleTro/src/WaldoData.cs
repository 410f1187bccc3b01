using System;

[Serializable]
public class WaldoData
{
	// even though this is a persistent object which should be tracked in the associated game Sphere
	// we keep track of these id's even though they'll always be up to date because it can help avoid errors.
	// If something does go wrong, we can use this information to group the information back together.
	public int		masterIndex;		// position in the master array

	public float 	totalLifeTime;	// used for verifying that the user is legit, (on login)
	
	public bool		isWanderer = false;		// does this belong in the wandering array on our mobile game client
	public bool		postLoadRoamer = false;	// used for debugging
}

public class WanderingWaldoData
{
	public int				visitorID;		// The visitorSphere slot id that the critter belongs to (not required by the server, but used by the client to double check if needed. Will be the same as masterID except for the case when it moves slots within your personal Sphere)
	public int				userID;			// the users database index
	public int				variantID;		// what type of waldo am I
	public int				ownedID;		// Id used for what Personal Sphere the critter belongs to
	public int				duration;
	public bool				released = false;

	public String			name;

}

public class UniqueMigratorZoneData
{
	public int zoneID;
	public string interest;
	public string city;
	public string country;
	public string message;
}

public class UniqueMigratorData
{
	public int numberOfZones;
	public int timeInZone;
	
	public int myZone;				// index of zone in list that this character is located
	public int critterZone;			// index of zone in list that the critter is located
	
	public System.Collections.Generic.List<UniqueMigratorZoneData>	zoneData;
}

[Serializable]
public class WaldoTrackingData
{
	public WaldoData	waldoData;
	public WanderingWaldoData	wanderingData;
	public int			variantID;
	public int			ownedID;
	
	public float		showDelay;
	public bool			released;
	
	public bool			_marked;
}

// Client only version of Waldo data that is much more light weight
[Serializable]
public class WaldoListData
{
	public int		sphereID;
	public int		variantID;
}
