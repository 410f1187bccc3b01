/*
 * Caches user records for item makers in one static list shared by every caller.
 * UpdateMakerUserDataFromItemData adds a record the first time a maker id is seen, filling
 * nickname, location and a small avatar URL from JSON; later calls for that id leave the cached
 * record as it is. Lookups scan the list linearly and return null when the list has not been
 * created yet or no id matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class MakersManager
{
	public static List<UserData> makerList;

	public MakersManager()
	{
	}
		
	public static UserData GetMakerUserData( int maker_id )
	{
		if( makerList == null )
		{
			return null;
		}

		foreach( UserData data in makerList )
		{
			if( data.userID == maker_id )
			{
				return data;
			}
		}

		return null;
	}

	/// <summary>
	/// Resolves the variant's item through DatabaseManager, then that item's makerID through the
	/// cache; returns null when either step finds nothing.
	/// </summary>
	public static UserData GetMakerUserDataForVariant( int variant_id )
	{
        ItemData data = DatabaseManager.GetItemDataForVariant(variant_id);
        if( data != null )
        {
            return GetMakerUserData(data.makerID);
        }

		return null;
	}

	public static void UpdateMakerUserDataFromItemData( int maker_id, JSONObject maker_json )
	{
		if( makerList == null )
		{
			makerList = new List<UserData>();
		}

		UserData data = GetMakerUserData( maker_id );
		if( data != null )
		{
			// already in cache.
			return;
		}
		
		data = new UserData();
		// The record joins the cache before its fields are filled in.
		makerList.Add( data );
		
		data.userID = maker_id;
		data.nickname = JSONObject.Lookup( maker_json, "nickname" );
		data.location = JSONObject.Lookup( maker_json, "location" );
        
        JSONObject avatarObject = maker_json.GetField("avatar");
        string avatarUrlTemplate = null;
        // The avatar is either an object whose "small" field holds the URL, or a template string
        // whose %s is replaced, so a/%s.png becomes a/small.png. Backslashes are stripped in both
        // cases, and any other type leaves the URL unset.
        if( avatarObject != null && avatarObject.type == JSONObject.Type.OBJECT )
        {
            avatarUrlTemplate = JSONObject.Lookup( avatarObject, "small" );
            data.avatarSmallIconUrl = avatarUrlTemplate.Replace("\\", string.Empty);
        }
        else
        if( avatarObject != null && avatarObject.type == JSONObject.Type.STRING )
        {
            avatarUrlTemplate = JSONObject.Lookup(maker_json, "avatar");
            avatarUrlTemplate = avatarUrlTemplate.Replace("%s", "small");
            data.avatarSmallIconUrl = avatarUrlTemplate.Replace("\\", string.Empty);
        }
	}
}
