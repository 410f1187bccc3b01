using UnityEngine;
using System;

/// <summary>
/// One habitat (sphere) of the catalogue: its server description, population limits per system
/// tier, the current population caps, and its loaded asset bundle.
/// </summary>
public class SphereData
{
	public int sphereID;
	public string name;
	public string description;
	public string imageURL;
	public string bundleURL;
	public string roamingImage;
	public string geoLocation;
	public int price;
	public int startingSetID;

	public bool available;
	public bool comingSoon;
	public bool forSale;
	public bool isTrueBlu;
	public bool noVisitors;
	public bool traveledTo;
	public bool failedToLoad;
	public DateTime lastFailedLoadTime;

	public AssetBundle assetBundle;
	public UnityEngine.Object mainAsset;

	public int totalVariantWeight;
	public int geoLocPop;
	public int curMaxPop;
	public int curMaxNativePop;
	public int curMaxNonNativePop;
	public int curMaxNativeVisitorsPop;
	public int curMaxNonNativeVisitorsPop;
	public int specMinPop;
	public int specMaxPop;
	public int lowSpecMinPop;
	public int lowSpecMaxPop;
	public int medSpecMinPop;
	public int medSpecMaxPop;
	public int highSpecMinPop;
	public int highSpecMaxPop;
	public float nonNativePercentage;
	public float ownedNativePercentage;
	public float ownedNonNativePercentage;
}
