/*
 * Holds the per-level snapshot settings and exposes the most recently awakened instance
 * statically; the current level's entry is found by matching level names against the current
 * sphere's bundle URL.
 */
using UnityEngine;
using System;

public class SnapshotSetup : MonoBehaviour 
{
	private static SnapshotSetup singleton = null;
	public static SnapshotSetup Singleton
	{
		get
		{
			return singleton;
		}
	}
	
	public SnapshotData[] snapShotLevelData;
	
	private string currentLevelName;
	
	public static bool takingSnapShot = false;
	
	void Awake()
	{
		singleton = this;
	
	}
	
	public SnapshotData GetDataForCurrentLevel () 
	{
		takingSnapShot = false;
		
		string sphereFileURL = SphereDataManager.GetBundleURL(SphereManager.GetCurrentSphere());
		foreach (SnapshotData data in snapShotLevelData)
		{
			// Substring match, so the first array entry whose name appears anywhere in the URL
			// wins, and null means none did.
			if ( sphereFileURL.Contains(data.levelName))
			{
				currentLevelName = data.levelName;
				return data;
			}
		}
		return null;
	}
	
	void Update()
	{
	}
}
