/*
 * Plain data holders with public fields and no methods, which other code fills in and reads.
 * Records point to each other through fields: OwnedItemData.itemData refers to an ItemData,
 * ItemData carries lists of InfoData and VariantSchoolingData, and playlists and collection sets
 * hold lists of their entries. Object, Texture2D and AssetBundle come from UnityEngine, so Object
 * here resolves to UnityEngine.Object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Receives the set ID; CollectionSetDelegateData keeps one in its func field.
/// </summary>
public delegate void CollectionSetRetrievedFunc(int setID);

public class ItemData {
	public int itemID = 0;
	public int variantID = 0;
	public int parentID = 0;
	public ItemType type;
	public int makerID = 0;
	public int sphereID = 0;
	public int limitedEditionMax = 0;
	public int numClicks = 0;
	public int clickGoal = 0;
	public int fakeClick = 0;
    public int purchasePrice = 0;
    public int minSpawnCnt = 0;
    public int maxSpawnCnt = 0;
	public int purchaseSpawnCnt = 0;
	public int weight = 0;
	public float percentage = 0f;
	public int weightSatisfiedCnt = 0;
	public int curWeightCnt = 0;
	public bool weightWasSatisfied = false;
	public bool mustPurchaseToSpawn = false;
    public bool isForSale = false;
    public SpeciesSize speciesSize;
	public bool isLimitedEdition = false;
	public bool itemRequested = false;
	public bool objectRequested = false;
	public string itemName;
	public string variantName;
	public string itemUrlKey;
	public string variantUrlKey;
	public string itemImageURL;
	public string variantImageURL;
	public string bundleURL;
	/// <summary>
	/// Stays null until assigned, so readers must check it before use.
	/// </summary>
	public Object itemObject = null;
    public AssetBundle assetBundle = null;
	/// <summary>
	/// Both lists start as null rather than empty, so code that iterates them must null-check
	/// first.
	/// </summary>
	public List< InfoData > infoDataArray = null;
    public List<VariantSchoolingData> variantSchoolingArray = null;
};

public class VariantSchoolingData {
	public int id = 0;
	public string urlKey;
	public SchoolingType type;
};

public class CollectedItemData {
	public int itemID = 0;
	public int variantID = 0;
	public bool shared = false;
	public bool inScene = false;
	public float lastInSphereTime = 0f;
};

public class OwnedItemData {
    public int ownedID = 0;
	public int userID = 0;
	public int itemID = 0;
	public int variantID = 0;
	public int numberOfClicks = 0;
	public float lastClickCountCheck = 0f;
	public bool shared = false;
	public bool newSharedValue = false;
	public bool newlyAquired = false;
	public bool waitingToName = false;
	public bool inScene = false;
	public bool addedPurchaseAmountIntoSphereTotal = false;
	public float lastInSphereTime = 0f;
	/// <summary>
	/// With no initializer this holds default(DateTime), DateTime.MinValue, until assigned.
	/// </summary>
	public System.DateTime lastRoamedDateTime;
	public string name;
	public string birthPlace;
	/// <summary>
	/// Shares the ItemData reference rather than copying its fields.
	/// </summary>
	public ItemData itemData = null;
	/// <summary>
	/// Null by default, like every list field without an initializer in these classes.
	/// </summary>
	public List<ClickHistoryData> clickHistoryDataArray;
};

public class ClickHistoryData {
	public string username;
	public string geolocation;
	public int sessionId = 0;
	public string countryCode;
	public Texture2D flag = null;
	public string dateTime;
	public string userImgURL;
	public Texture2D userImg = null;
}

public class RuleStateData {
	/// <summary>
	/// Unset int fields here default to 0.
	/// </summary>
	public int variantID;
	
	public int currentCount;
	public int totalCount;
};

public class PlaylistItemData  {
	public int itemID;
	public int variantID;
    public int amount;
}

public class PlaylistData {
	public int listID;
	public int sphereID;
    public bool allLocal;
    /// <summary>
    /// Null until assigned.
    /// </summary>
    public List<PlaylistItemData> playlistItems;
}

public class InfoData {
    public string latinName;
	public string infoTxt;
	public bool isCausePartner;
	public string causePartnerIconURL;
	public string causePartnerTxt;
	public string endangeredSpeciesTxt;
};

public class MasterPlaylistData {
 	public int masterID;
    public bool allLocal;
    public List<int> playlistIDs;
}

public class CollectionItemData {
	public int id;				// itemID || variantID
	public bool idIsVariant;	// if true, then id is assumed to be a variantIU; otherwise it's an itemID
	public bool dataLocal;
	public bool objectLocal;
	public bool collected;
}

public class CollectionSetData {
	public int setID;
	public bool unlocked;
	public bool needsObjectsLoaded;
	public bool allItemDataLocal;
	public bool allItemObjectsLocal;
    public CollectionSetType setType;
    public JSONObject collectionJSON;
	/// <summary>
	/// Null until assigned; the id and idIsVariant of each entry decide which kind of ID it holds.
	/// </summary>
	public List<CollectionItemData> collectionItems;
}

public class CollectionSetDelegateData {
	public int setID;
	public CollectionDelegateCalling callWhen;
	/// <summary>
	/// Starts false.
	/// </summary>
	public bool _markedForRemove = false;
	/// <summary>
	/// Invoking this while it is null throws NullReferenceException, so set it before calling.
	/// </summary>
	public CollectionSetRetrievedFunc func;
}

public class VisitorVisitsNotificationData {
	public int visitorID;
	public int visitID;
}
