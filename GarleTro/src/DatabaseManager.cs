/*
 * Keeps the client's in-memory catalogue of item variants, and the collected pets, owned pets,
 * playlists, collection sets and rule states, in static lists. It fills them from server JSON or
 * Hashtable responses. Lookups are linear scans that return the first matching entry. Several
 * queries also load data: IsItemLocalForVariant and GetOrLoadItemObject create a placeholder
 * ItemData and ask NetworkManager for the variant or its asset bundle, and those callbacks
 * re-enter the parsers here. Parsing a variant or receiving its object updates per-set local
 * flags, which fire registered collection-set delegates once and then drop them. Init must run
 * first because it creates every list; InitForNewUser empties the collected, owned, playlist and
 * collection-set lists but keeps itemData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

/// <summary>
/// Signature shared by ClientCritterArrived and ClientCritterLeft; both are raised with the pet's
/// variant id first and its owned id second.
/// </summary>
public delegate void ClientCritterDelegate(int variantId, int ownedId);
/// <summary>
/// Raised by ItemEnteredScene when the population held no critter of the variant at the time of the
/// check.
/// </summary>
public delegate void VariantIsNowInSceneDelegate(int variantId);
/// <summary>
/// Raised by ItemExitedScene when the population count for the variant comes back as zero.
/// </summary>
public delegate void VariantIsNowNotInSceneDelegate(int variantId);
public class DatabaseManager
{
    /// <summary>
    /// Used by GetSchoolingID to report a schooling type that matches none of the handled cases.
    /// </summary>
    private static Log log = Log.GetLog(typeof (DatabaseManager).FullName);
    /// <summary>
    /// Raised only for the local user's pets, after the sphere sim has run more than 10 seconds and
    /// outside the travel camera. Callers check for null, so an event with no subscribers is simply
    /// skipped.
    /// </summary>
    public static 
    ClientCritterDelegate ClientCritterArrived = null;
    /// <summary>
    /// Raised under the same conditions as ClientCritterArrived, from ItemExitedScene, after the
    /// pet's roam times have been stamped.
    /// </summary>
    public static 
    ClientCritterDelegate ClientCritterLeft = null;
    
    /// <summary>
    /// Static multicast events with no initializer, so they are null until a listener subscribes;
    /// both raise sites check for null first.
    /// </summary>
    public static VariantIsNowInSceneDelegate VariantIsNowInScene;
    public static VariantIsNowNotInSceneDelegate VariantIsNowNotInScene;
    
    /// <summary>
    /// -1 means no variant is recorded. VariantEnteredScene sets it only while the new-variant
    /// event window is open, and CheckNewVariantClickedStatus acts only when it is not -1.
    /// </summary>
    public static int variantIDEnteredScene = -1;
    
    /// <summary>
    /// Holds one ItemData per variant in normal use. AddItemData appends without checking for
    /// duplicates, so callers look up the variant first, and every getter returns the first match
    /// and skips null entries.
    /// </summary>
    public static List<ItemData> itemData;
    /// <summary>
    /// Filled outside this class; here it is read by the collected-item queries and its inScene and
    /// shared flags are updated.
    /// </summary>
    public static List<CollectedItemData> collectedItems;
    /// <summary>
    /// Owned-pet records for the local user and for other users alike; queries filter on userID
    /// where only the local user matters.
    /// </summary>
    public static List<OwnedItemData> ownedItems;
    public static List<PlaylistData> playlists;
    public static List<MasterPlaylistData> masterPlaylists;
    /// <summary>
    /// Variant ids offered as player choices; UpdateSingularOwnedItem removes one occurrence when a
    /// new owned record arrives for that variant.
    /// </summary>
    public static List<int> playerChoiceVariants;
    public static List<UserData> wanderingWaldoUserList;
    public static List<CollectionSetData> collectionSets;
    /// <summary>
    /// Pending callbacks per collection set; CallCollectionDelegates marks each one it fires and
    /// CleanUpCollectionDelegates removes the marked ones.
    /// </summary>
    public static List<CollectionSetDelegateData> collectionDelegates;
    public static List<VisitorVisitsNotificationData> visitorVisitsNotifications;
    /// <summary>
    /// Appended by AddRuleStateToDataArray and read by UpdateRuleState and IsVariantInRule.
    /// InitForNewUser does not clear it.
    /// </summary>
    public static List<RuleStateData> ruleStateDataArray;
    
    /// <summary>
    /// True while a new pet's ownership moment is on screen. Set when a newly acquired pet is
    /// added, and cleared by OwnershipMomentComplete unless another pet is still waiting for a
    /// name.
    /// </summary>
    private static bool ownershipMomentActive = false;
    /// <summary>
    /// Pending flag set by SingleVariantPurchased before the owned-item update arrives. It is
    /// cleared whenever ownershipMomentActive is switched on.
    /// </summary>
    private static bool ownershipMomentWillBeActive = false;
    
    public static bool itemsInited;
    /// <summary>
    /// Becomes true after the first UpdateOwnedItems or UpdateOwnedItems_PHORK call.
    /// UpdateOwnedItems raises its change notification only once this is already true.
    /// </summary>
    public static bool ownedItemsInited;
    public static bool ownedItemsFirstLoadComplete;
    public static bool collectedItemsInited;
    public static bool playlistsInited;
    
    /// <summary>
    /// Non-null only while UpdateMyUnlockedSets runs. During that time IsItemLocalForVariant queues
    /// variant ids here instead of requesting each one, and the queue is sent as one
    /// GetMultipleVariants call per set.
    /// </summary>
    private static List<int> boot_time_variant_to_load = null;
    
    /// <summary>
    /// Lower and upper bounds of the share fraction that GetCurMaxShareCnt interpolates between.
    /// </summary>
    private static float minSharePercentage = 0.1f;
    private static float maxSharePercentage = 0.5f;
    /// <summary>
    /// Owned count at which the share fraction starts to rise above the minimum. It is public, so
    /// other code can change where the curve begins.
    /// </summary>
    public static float ownedCntForMin = 5f;
    /// <summary>
    /// Owned count at which the share fraction reaches its maximum.
    /// </summary>
    private static float ownedCntForMax = 100f;
    
    /* ------------------------------------
    // INITIALIZATION
    ------------------------------------ */
    public static void Init()
    {
        // Every list is created here. MemoryUsageLogging and the InitForNewUser clears dereference
        // them, so neither may run before Init.
        itemData = new List<ItemData>();
        collectedItems = new List<CollectedItemData>();
        ownedItems = new List<OwnedItemData>();
        playlists = new List<PlaylistData>();
        masterPlaylists = new List<MasterPlaylistData>();
        collectionSets = new List<CollectionSetData>();
        collectionDelegates = new List<CollectionSetDelegateData>();
        visitorVisitsNotifications = new List<VisitorVisitsNotificationData>();
        playerChoiceVariants = new List<int>();
        ruleStateDataArray = new List<RuleStateData>();
        wanderingWaldoUserList = new List<UserData>();
        playlistsInited = false;
        ownershipMomentActive = false;
        ownershipMomentWillBeActive = false;
        ownedItemsInited = false;
        ownedItemsFirstLoadComplete = false;
        collectedItemsInited = false;
        
        // The parsers below read SphereDataManager.GetData and
        // ParentDataManager.GetParentIDForName, so both tables are prepared along with the lists.
        SphereDataManager.Init();
        ParentDataManager.Init();
        
        // Called once at once to record the starting sizes, then registered so MemoryManager can
        // call it again whenever it collects tracking data.
        MemoryUsageLogging();
        MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
    }
    
    /// <summary>
    /// Reports capacity and count for each list under a fixed label. It dereferences every list, so
    /// it depends on Init having created them.
    /// </summary>
    private static void MemoryUsageLogging ()
    {
        MemoryManager.TrackArray("DatabaseManager.itemData", itemData.Capacity, itemData.Count);
        MemoryManager.TrackArray("DatabaseManager.collectedItems", collectedItems.Capacity, collectedItems.Count);
        MemoryManager.TrackArray("DatabaseManager.ownedItems", ownedItems.Capacity, ownedItems.Count);
        MemoryManager.TrackArray("DatabaseManager.playlists", playlists.Capacity, playlists.Count);
        MemoryManager.TrackArray("DatabaseManager.masterPlaylists", masterPlaylists.Capacity, masterPlaylists.Count);
        MemoryManager.TrackArray("DatabaseManager.collectionSets", collectionSets.Capacity, collectionSets.Count);
        MemoryManager.TrackArray("DatabaseManager.collectionDelegates", collectionDelegates.Capacity, collectionDelegates.Count);
        MemoryManager.TrackArray("DatabaseManager.visitorVisitsNotifications", visitorVisitsNotifications.Capacity, visitorVisitsNotifications.Count);
        MemoryManager.TrackArray("DatabaseManager.playerChoiceVariants", playerChoiceVariants.Capacity, playerChoiceVariants.Count);
        MemoryManager.TrackArray("DatabaseManager.ruleStateDataArray", ruleStateDataArray.Capacity, ruleStateDataArray.Count);
        MemoryManager.TrackArray("DatabaseManager.wanderingWaldoUserList", wanderingWaldoUserList.Capacity, wanderingWaldoUserList.Count);
    }

    public static void InitForNewUser()
    {
        // Clear keeps the allocated capacity, so TrimExcess follows to release it. itemData,
        // ruleStateDataArray, playerChoiceVariants and the other lists are left alone, so variant
        // data loaded earlier stays available.
        collectedItems.Clear();
        collectedItems.TrimExcess();
        
        ownedItems.Clear();
        ownedItems.TrimExcess();
        
        playlists.Clear();
        playlists.TrimExcess();
        
        masterPlaylists.Clear();
        masterPlaylists.TrimExcess();
        
        collectionSets.Clear();
        collectionSets.TrimExcess();
        
        // Lets the sphere table drop its own per-user state alongside the lists here.
        SphereDataManager.InitForNewUser();
        
        // The load flags go back to false so the next user's responses count as first loads;
        // ownedItemsInited in particular blocks the owned-items change notification until the
        // first list arrives.
        playlistsInited = false;
        ownershipMomentActive = false;
        ownershipMomentWillBeActive = false;
        ownedItemsInited = false;
        ownedItemsFirstLoadComplete = false;
        collectedItemsInited = false;
    }
    
    
    /// <summary>
    /// Appends a new entry without checking for an existing one for the same variant.
    /// UpdateRuleState only ever applies the first such entry. The variant's click fields are reset
    /// so the next UpdateRuleState starts fresh.
    /// </summary>
    public static void AddRuleStateToDataArray(int variant_id, int mod, int total_count)
    {
        RuleStateData data = new RuleStateData();
        
        int count = 0;
        
        // A mod of -1 is stored as a current count of 0.
        if (mod == -1)
        {
            count = 0;
        }
        else
        {
            count = mod;
        }
        
        // Assumes the ItemData entry for the variant already exists; a null result throws here.
        ItemData item_data = GetItemDataForVariant(variant_id);
        // clickGoal stays -1 until UpdateRuleState computes it from the rule's total.
        item_data.clickGoal = -1;
        item_data.fakeClick = -1;
        
        data.variantID = variant_id;
        data.currentCount = count;
        data.totalCount = total_count;
        
        ruleStateDataArray.Add(data);
    }
    
    /// <summary>
    /// Does nothing when no rule entry has the variant. When one does, the variant's ItemData is
    /// assumed to exist, as it is used without a null check.
    /// </summary>
    public static void UpdateRuleState(int variant_id, int mod, int remainder)
    {
        // Only the first rule entry with a matching variant is applied, because the method returns
        // inside the loop.
        foreach (RuleStateData data in ruleStateDataArray)
        {
            if (variant_id == data.variantID)
            {
                ItemData item_data = GetItemDataForVariant(variant_id);
                // clickGoal and numClicks share the same base of totalCount * mod. Example:
                // totalCount 10, mod 2 and remainder 3 give goal 30 and clicks 23.
                item_data.clickGoal = data.totalCount * mod + data.totalCount;
                item_data.numClicks = data.totalCount * mod + remainder;
                
                // fakeClick -1 is the value AddRuleStateToDataArray sets; it is seeded from the
                // first real count. After that, numClicks never drops below the highest count seen
                // so far.
                if (item_data.fakeClick == -1)
                {
                    // First update after AddRuleStateToDataArray: the real count is kept as-is and
                    // becomes the high-water mark.
                    item_data.fakeClick = item_data.numClicks;
                }
                else if (item_data.fakeClick >= item_data.numClicks)
                {
                    // Example: fakeClick 25 and a new numClicks of 23 give numClicks 25, so the
                    // shown count does not go backwards.
                    item_data.numClicks = item_data.fakeClick;
                }
                else
                {
                    item_data.fakeClick = item_data.numClicks;
                }
                
                if (CameraManager.CurrentCameraFollowsTargets())
                {
                    CritterInfo curCritterInfo = SimManager.GetCritterForCameraTarget();
                    if (curCritterInfo != null)
                    {
                        if (curCritterInfo.dbVariantID == variant_id)
                        {
                        }
                    }
                }
            
                return;
            }
        }
    }
    
    
    /// <summary>
    /// Linear scan of ruleStateDataArray; a variant counts as in a rule as soon as
    /// AddRuleStateToDataArray has run for it.
    /// </summary>
    public static bool IsVariantInRule(int variant_id)
    {
        foreach (RuleStateData data in ruleStateDataArray)
        {
            if (data.variantID == variant_id)
            {
                return true;
            }
        }
        return false;
    }

    /* ------------------------------------
    // UPDATE LOCAL ITEM DATA ARRAY
    ------------------------------------ */

    public static void _UpdateItemDataWithItemString(JSONObject item_json)
    {
        // Expects an "items" array at the top level; a response without it throws, because the
        // field is used without a null check.
        JSONObject items_json = item_json.GetField("items");

        foreach (JSONObject item in items_json.list)
        {
            // These item-level values are read once and copied onto every variant of the item
            // below.
            int item_id = JSONObject.LookupInt(item, "id");
            int type = JSONObject.LookupInt(item, "type");
            string name = JSONObject.Lookup(item, "name");
            string image_url = null;
            
            JSONObject metadata_json = item.GetField("metadata");
            if (metadata_json != null)
            {
                JSONObject image_json = metadata_json.GetField("files");
                if (image_json != null)
                {
                    image_url = JSONObject.Lookup(image_json, "image");
                    if (image_url != null)
                    {
                        // Removes every backslash from the URL, so an escaped "\/" becomes "/".
                        // The same clean-up is applied to each image and bundle URL in this class.
                        image_url = image_url.Replace("\\", string.Empty);
                    }
                }
            }

            // Every item is expected to carry a "variants" array; it is iterated without a null
            // check.
            JSONObject variants_json = item.GetField("variants");
            foreach (JSONObject variant in variants_json.list)
            {
                int variant_id = JSONObject.LookupInt(variant, "id");
                int sphere_id = JSONObject.LookupInt(variant, "sphereid");
                
                // An entry that already has a bundle URL or a loaded object is skipped whole, so
                // this string never overwrites data that a variant fetch already filled in.
                ItemData data = GetItemDataForVariant(variant_id);
                
                if (data == null)
                {
                    // AddItemData leaves makerID -1 and the name, image and bundle fields null, so
                    // every fill-once field below gets its first value.
                    data = AddItemData(variant_id);
                }
                else if (data.bundleURL != null || data.itemObject != null) continue;

                data.itemID = item_id;
                data.sphereID = sphere_id;
                data.itemName = name;
                data.itemImageURL = image_url;
                
                // Type 1 is a critter; any other value, including one not in the JSON, is treated
                // as seabed.
                if (type == 1) data.type = ItemType.CRITTER;
                else data.type = ItemType.SEABED;
                
                // Spawn counts, price and weight are overwritten on every parse, unlike the name,
                // image, maker, schooling and info fields, which are filled only once.
                data.minSpawnCnt = JSONObject.LookupInt(variant, "minspawncnt");
                data.maxSpawnCnt = JSONObject.LookupInt(variant, "maxspawncnt");
                data.purchasePrice = JSONObject.LookupInt(variant, "buyprice");
                // Debug overlay output of the spawn range for each parsed variant.
                DebugDisplay.AddDebugText("mins " + data.minSpawnCnt + " :: maxs " + data.maxSpawnCnt);
                data.purchaseSpawnCnt = JSONObject.LookupInt(variant, "purchasespawncnt");
                data.weight = JSONObject.LookupInt(variant, "weight");
                
                // The result is used without a null check, so the sphere must already be known to
                // SphereDataManager. percentage is this variant's share of the sphere's total
                // weight. Example: weight 3 out of a total of 12 gives 0.25.
                SphereData sphere = SphereDataManager.GetData(sphere_id);
                if (sphere.totalVariantWeight > 0)
                {
                    data.percentage = ((float)data.weight / (float)sphere.totalVariantWeight);
                }
                else
                {
                    // A sphere with zero total weight gives 0 instead of dividing by zero.
                    data.percentage = 0f;
                }
                
                // Each parse resets the spawn-weight bookkeeping for the variant.
                data.weightSatisfiedCnt = 0;
                data.curWeightCnt = 0;
                data.weightWasSatisfied = false;
                
                // isForSale is set only on this path; _UpdateItemDataWithVariants never reads
                // "forsale", so it keeps the value set here.
                data.mustPurchaseToSpawn = JSONObject.LookupBool(variant, "mustpurchasetospawn");
                data.isForSale = JSONObject.LookupBool(variant, "forsale");
                data.limitedEditionMax = JSONObject.LookupInt(variant, "limitedcount");
                data.isLimitedEdition = JSONObject.LookupBool(variant, "limitededition");
                
                // The first variant image URL that arrives is kept; later parses do not replace
                // it.
                if (data.variantImageURL == null)
                {
                    JSONObject variant_metadata_json = variant.GetField("metadata");
                    if (variant_metadata_json != null)
                    {
                        JSONObject variant_image_json = variant_metadata_json.GetField("files");
                        if (variant_image_json != null)
                        {
                            data.variantImageURL = JSONObject.Lookup(variant_image_json, "image");
                            if (data.variantImageURL != null)
                            {
                                data.variantImageURL = data.variantImageURL.Replace("\\", string.Empty);
                            }
                        }
                    }
                }
                
                int makerID = JSONObject.LookupInt(variant, "makerid");
                
                // The maker is taken once; makerid 0 means none, and -1 is the unset value from
                // AddItemData.
                if (makerID != 0 && data.makerID == -1)
                {
                    data.makerID = makerID;
	                // The variant's "maker" object goes along with the id so MakersManager can
	                // fill in that maker's user data.
	                MakersManager.UpdateMakerUserDataFromItemData(makerID, variant.GetField("maker"));
                }
                                
                if (data.variantName == null)
                {
                    data.variantName = JSONObject.Lookup(variant, "name");
                }
                
                // The schooling list is created only when a valid entry is found, so a variant
                // with no usable entries stays null and is parsed again on the next update.
                if (data.variantSchoolingArray == null)
                {
                    JSONObject schooling_json = variant.GetField("schooling");
                    if (schooling_json != null)
                    {
                        if (schooling_json.list.Count > 0)
                        {
                            foreach (JSONObject schooling_element in schooling_json.list)
                            {
                                if (schooling_element != null)
                                {
                                    // Each schooling entry names its target by url key in the
                                    // "string" field; null or empty keys are skipped.
                                    string urlKey = JSONObject.Lookup(schooling_element, "string");
                                    
                                    if (urlKey != null && urlKey.Length > 0)
                                    {
                                        VariantSchoolingData schooling_data = new VariantSchoolingData();
                                        schooling_data.urlKey = urlKey;
                                        // The raw integer is cast to SchoolingType without a range
                                        // check. GetSchoolingID logs an error and returns -1 for
                                        // any value other than PARENT, ITEM or VARIANT.
                                        schooling_data.type = (SchoolingType)JSONObject.LookupInt(schooling_element, "type");
                                        
                                        // Item and variant keys resolve only against ItemData
                                        // already parsed by _UpdateItemDataWithVariants, the only
                                        // path that stores url keys, so an unresolved key gives
                                        // -1.
                                        schooling_data.id = GetSchoolingID(schooling_data.urlKey, schooling_data.type);
                                        
                                        if (data.variantSchoolingArray == null)
                                        {
                                            data.variantSchoolingArray = new List<VariantSchoolingData>();
                                        }
                                        
                                        data.variantSchoolingArray.Add(schooling_data);
                                    }
                                }
                            }
                        }
                    }
                }
                
                // The info list is created even when the JSON has no "info", so an empty list
                // marks the info as already parsed and stops any re-parse.
                if (data.infoDataArray == null)
                {
                    data.infoDataArray = new List<InfoData>();
                    
                    JSONObject variant_info_json = variant.GetField("info");
                    
                    if (variant_info_json != null)
                    {
                        foreach (JSONObject variant_info_element in variant_info_json.list)
                        {
                            // One InfoData is created per element of the "info" array, in array
                            // order.
                            InfoData info_data = new InfoData();
                            
                            info_data.latinName = JSONObject.Lookup(variant_info_element, "latin_name");
                            info_data.infoTxt = JSONObject.Lookup(variant_info_element, "info_txt");
                            // isCausePartner is read from the same "info_txt" key as infoTxt.
                            info_data.isCausePartner = JSONObject.LookupBool(variant_info_element, "info_txt");
                            info_data.causePartnerIconURL = JSONObject.Lookup(variant_info_element, "cause_partner_icon_url");
                            info_data.causePartnerTxt = JSONObject.Lookup(variant_info_element, "cause_partner_txt");
                            info_data.endangeredSpeciesTxt = JSONObject.Lookup(variant_info_element, "endangered_species_txt");
                            
                            data.infoDataArray.Add(info_data);
                        }
                    }
                }

                if (data.bundleURL == null)
                {
                    // Unlike the variant path, this path assumes "version", its metadata and the
                    // "unity" file all exist; a missing one throws.
                    JSONObject asset_bundle_info_json = variant.GetField("version");
                    
                    JSONObject asset_bundle_metadata_json = asset_bundle_info_json.GetField("metadata");
                    
                    // The metadata may sit directly on "version" or on the first element when
                    // "version" is an array.
                    if (asset_bundle_metadata_json == null && asset_bundle_info_json.list.Count > 0)
                    {
                        asset_bundle_metadata_json = ((JSONObject)asset_bundle_info_json.list[0]).GetField("metadata");
                    }
                    
                    JSONObject asset_bundle_info_file_json = asset_bundle_metadata_json.GetField("files");
                    
                    data.bundleURL = JSONObject.Lookup(asset_bundle_info_file_json, "unity");
                    data.bundleURL = data.bundleURL.Replace("\\", string.Empty);
                    
                    // Having a bundle URL counts as the variant's data being local for collection
                    // sets.
                    CollectionSetSingleAssetReceived(variant_id);
                }
            }
            
            // Runs once per item after all its variants, so sets that reference the item id can be
            // marked local.
            CollectionSetItemVariantsReceived(item_id);
        }
    }

    /// <summary>
    /// Returns the ItemData of the last variant in the list, or null for null, empty or
    /// variant-less JSON.
    /// </summary>
    public static ItemData _UpdateItemDataWithVariants(JSONObject item_json)
    {
        // Both a null reference and a JSON null value return null, so callers such as
        // FullyLoadItemObject must check the result.
        if (item_json == null || item_json.type == JSONObject.Type.NULL)
        {
            return null;
        }
        
        // Reassigned for each variant, so after the loop it refers to the last variant processed.
        ItemData data = null;
        
        JSONObject variants_json = item_json.GetField("variants");
        // A response with a missing, list-less or empty "variants" field also returns null, with
        // nothing updated.
        if (variants_json == null) return null;
        if (variants_json.list == null) return null;
        if (variants_json.list.Count <= 0) return null;

        foreach (JSONObject variant in variants_json.list)
        {
            int variant_id = JSONObject.LookupInt(variant, "id");

            // Unlike the item-string path, this one always overwrites the base fields, even for
            // entries that are already loaded.
            data = GetItemDataForVariant(variant_id);
            if (data == null)
            {
                // AddItemData appends a fresh entry with default values, and the lookup then
                // returns that entry.
                AddItemData(variant_id);
                data = GetItemDataForVariant(variant_id);
            }
            // Here the item id comes from the variant's own "itemid", whereas the item-string path
            // takes it from the parent item.
            data.itemID = JSONObject.LookupInt(variant, "itemid");
            data.sphereID = JSONObject.LookupInt(variant, "sphereid");
            // variantUrlKey is stored only on this path, so GetVariantIDFromUrlKey can find only
            // variants parsed here.
            data.variantUrlKey = JSONObject.Lookup(variant, "urlkey");
            data.minSpawnCnt = JSONObject.LookupInt(variant, "minspawncnt");
            data.maxSpawnCnt = JSONObject.LookupInt(variant, "maxspawncnt");
            data.purchaseSpawnCnt = JSONObject.LookupInt(variant, "purchasespawncnt");
            data.purchasePrice = JSONObject.LookupInt(variant, "buyprice");
            data.weight = JSONObject.LookupInt(variant, "weight");
            
            // A sphere that is not yet known gives a percentage of 0 rather than an exception.
            SphereData sphere = SphereDataManager.GetData(data.sphereID);
            if (sphere != null)
            {
                if (sphere.totalVariantWeight > 0)
                {
                    data.percentage = ((float)data.weight / (float)sphere.totalVariantWeight);
                }
                else
                {
                    data.percentage = 0f;
                }
            }
            else
            {
                data.percentage = 0f;
            }
            
            // The spawn-weight counters are reset on every parse here as well, as on the
            // item-string path.
            data.weightSatisfiedCnt = 0;
            data.curWeightCnt = 0;
            data.weightWasSatisfied = false;
            
            data.mustPurchaseToSpawn = JSONObject.LookupBool(variant, "mustpurchasetospawn");
            data.limitedEditionMax = JSONObject.LookupInt(variant, "limitedcount");
            data.isLimitedEdition = JSONObject.LookupBool(variant, "limitededition");
            
            if (data.variantImageURL == null)
            {
                JSONObject variant_metadata_json = variant.GetField("metadata");
                if (variant_metadata_json != null)
                {
                    JSONObject variant_image_json = variant_metadata_json.GetField("files");
                    if (variant_image_json != null)
                    {
                        data.variantImageURL = JSONObject.Lookup(variant_image_json, "image");
                        if (data.variantImageURL != null)
                        {
                            data.variantImageURL = data.variantImageURL.Replace("\\", string.Empty);
                        }
                    }
                }
            }
            
            // The "item" sub-object is optional. Without it, the type, item name, item url key,
            // parentID and item image keep their earlier values.
            JSONObject item_json_obj = variant.GetField("item");
            if (item_json_obj != null)
            {
                int type = JSONObject.LookupInt(item_json_obj, "type");
                if (type == 1) data.type = ItemType.CRITTER;
                else data.type = ItemType.SEABED;
                
                data.itemName = JSONObject.Lookup(item_json_obj, "name");
            
                // itemUrlKey is stored only here; GetItemIDFromUrlKey depends on it.
                data.itemUrlKey = JSONObject.Lookup(item_json_obj, "urlkey");
            
                JSONObject item_metadata_json = item_json_obj.GetField("metadata");
                if (item_metadata_json != null)
                {
                    JSONObject item_image_json = item_metadata_json.GetField("files");
                    if (item_image_json != null)
                    {
                        // parentID is resolved from the "parent" key next to the image in the
                        // item's files.
                        string parent_url_key = JSONObject.Lookup(item_image_json, "parent");
                        data.parentID = ParentDataManager.GetParentIDForName(parent_url_key);
                        data.itemImageURL = JSONObject.Lookup(item_image_json, "image");
                        if (data.itemImageURL != null)
                        {
                            data.itemImageURL = data.itemImageURL.Replace("\\", string.Empty);
                        }
                    }
                }
            }
            
            // Same maker rule as the item-string path: a non-zero id is taken only while makerID
            // is still the -1 from AddItemData.
            int makerID = JSONObject.LookupInt(variant, "makerid");
            
            if (makerID != 0 && data.makerID == -1)
            {
                data.makerID = makerID;
        	    MakersManager.UpdateMakerUserDataFromItemData(makerID, variant.GetField("maker"));
            }
            
            if (data.variantName == null)
            {
                data.variantName = JSONObject.Lookup(variant, "name");
            }
            
            // An empty info list is created even when "info" is missing, so the info is parsed at
            // most once per ItemData.
            if (data.infoDataArray == null)
            {
                data.infoDataArray = new List<InfoData>();
                
                JSONObject variant_info_json = variant.GetField("info");
                
                if (variant_info_json != null)
                {
                    foreach (JSONObject variant_info_element in variant_info_json.list)
                    {
                        InfoData info_data = new InfoData();
                        
                        info_data.latinName = JSONObject.Lookup(variant_info_element, "latin_name");
                        info_data.infoTxt = JSONObject.Lookup(variant_info_element, "info_txt");
                        info_data.isCausePartner = JSONObject.LookupBool(variant_info_element, "info_txt");
                        info_data.causePartnerIconURL = JSONObject.Lookup(variant_info_element, "cause_partner_icon_url");
                        info_data.causePartnerTxt = JSONObject.Lookup(variant_info_element, "cause_partner_txt");
                        info_data.endangeredSpeciesTxt = JSONObject.Lookup(variant_info_element, "endangered_species_txt");
                        
                        data.infoDataArray.Add(info_data);
                    }
                }
            }
            
            // Schooling is parsed the same way as on the item-string path and stays null when no
            // entry has a usable url key.
            if (data.variantSchoolingArray == null)
            {
                JSONObject schooling_json = variant.GetField("schooling");
                if (schooling_json != null)
                {
                    if (schooling_json.list.Count > 0)
                    {
                        foreach (JSONObject schooling_element in schooling_json.list)
                        {
                            if (schooling_element != null)
                            {
                                string urlKey = JSONObject.Lookup(schooling_element, "string");
                                
                                if (urlKey != null && urlKey.Length > 0)
                                {
                                    VariantSchoolingData schooling_data = new VariantSchoolingData();
                                    schooling_data.urlKey = urlKey;
                                    schooling_data.type = (SchoolingType)JSONObject.LookupInt(schooling_element, "type");
                                    
                                    schooling_data.id = GetSchoolingID(schooling_data.urlKey, schooling_data.type);
                                    
                                    if (data.variantSchoolingArray == null)
                                    {
                                        data.variantSchoolingArray = new List<VariantSchoolingData>();
                                    }
                                    
                                    data.variantSchoolingArray.Add(schooling_data);
                                }
                            }
                        }
                    }
                }
            }

            if (data.bundleURL == null)
            {
                // A variant without "version" keeps a null bundleURL, which leaves it off the
                // bundle-based checks such as IsAVariantDataLocalForItem.
                JSONObject asset_bundle_info_json = variant.GetField("version");
                if (asset_bundle_info_json != null)
                {
                    JSONObject asset_bundle_metadata_json = asset_bundle_info_json.GetField("metadata");
                    // Same "version" layout as the item-string path, but guarded at each step; a
                    // missing piece just leaves bundleURL null.
                    if (asset_bundle_metadata_json == null && asset_bundle_info_json.list != null && asset_bundle_info_json.list.Count > 0)
                    {
                        if (asset_bundle_info_json.list[0] != null)
                        {
                            asset_bundle_metadata_json = ((JSONObject)asset_bundle_info_json.list[0]).GetField("metadata");
                        }
                    }
                    
                    if (asset_bundle_metadata_json != null)
                    {
                        JSONObject asset_bundle_info_file_json = asset_bundle_metadata_json.GetField("files");
                        
                        data.bundleURL = JSONObject.Lookup(asset_bundle_info_file_json, "unity");
                        // Throws if "files" has no "unity" entry, since the lookup result is not
                        // checked.
                        data.bundleURL = data.bundleURL.Replace("\\", string.Empty);
                        
                        // Collection sets are told about the variant only when a bundle URL was
                        // actually stored.
                        CollectionSetSingleAssetReceived(variant_id);
                    }
                }
            }
        }
        
        // Only the last variant's ItemData is returned, even when the response holds several
        // variants.
        return data;
    }

    /// <summary>
    /// Parses a raw JSON string and hands back the last variant's ItemData, or null.
    /// </summary>
    public static ItemData UpdateItemDataWithVariantStringAndReturn(string items_json_string)
    {
        return _UpdateItemDataWithVariants(new JSONObject(items_json_string));
    }
    
    /// <summary>
    /// Callback for GetMultipleVariants in RequestAllSeabedItemData and UpdateMyUnlockedSets; the
    /// returned ItemData is not used.
    /// </summary>
    public static void UpdateItemDataWithVariants (string items_json_string)
    {
        _UpdateItemDataWithVariants(new JSONObject(items_json_string));
    }

    /// <summary>
    /// The id argument is not used; the variant id comes from the JSON.
    /// </summary>
    public static void UpdateItemDataWithVariantString(int id, string items_json_string)
    {
        _UpdateItemDataWithVariants(new JSONObject(items_json_string));
    }

    /// <summary>
    /// The id argument is not used here either; item and variant ids come from the JSON.
    /// </summary>
    public static void UpdateItemDataWithItemString(int id, string items_json_string)
    {
        _UpdateItemDataWithItemString(new JSONObject(items_json_string));
    }
    
    /// <summary>
    /// Callback for GetSingleVariant; it requests the asset bundle once the variant data has been
    /// parsed.
    /// </summary>
    public static void FullyLoadItemObject(int variant_id, string json)
    {
        DebugDisplay.AddDebugText("finished loading.");
        // A null result, such as an empty variants list, ends here and no bundle load starts.
        ItemData data = UpdateItemDataWithVariantStringAndReturn(json);
        if (data != null)
        {
            // Only the last variant in the response gets its bundle requested.
            GetOrLoadItemObject(data.variantID);
        }
    }
    
    /* ------------------------------------
    // GET/SET/TEST ITEM DATA
    ------------------------------------ */

    private static ItemData AddItemData(int variant_id)
    {
        // Creates the placeholder that marks a variant as requested: itemID and makerID -1 mean
        // unknown, and null itemName and bundleURL mean the data has not arrived.
        ItemData data = new ItemData();
        data.variantID = variant_id;
        data.numClicks = 0;
        data.fakeClick = 0;
        data.clickGoal = 0;
        data.itemID = -1;
        data.makerID = -1;
        data.itemRequested = false;
        data.objectRequested = false;
        data.itemObject = null;
        data.bundleURL = null;
        data.variantImageURL = null;
        data.itemName = null;
        data.variantName = null;
        data.speciesSize = SpeciesSize.UNKNOWN;
        itemData.Add(data);
        return data;
    }

	
	/// <summary>
	/// Scans every entry and skips nulls; a variant with no ItemData is ignored without any change.
	/// </summary>
	public static void SetItemSize(int variant_id,  SpeciesSize ssize) 
	{
		foreach (ItemData data in itemData) 
		{
			if (data == null) continue;
			if (data.variantID == variant_id) 
			{
				data.speciesSize = ssize;
				// Keeps scanning after a match, so every duplicate entry for the variant gets the
				// size.
				continue;
			}
		}
	}
	
	/// <summary>
	/// UNKNOWN is returned both for a variant with no entry and for one whose size was never set,
	/// because AddItemData starts every entry at UNKNOWN.
	/// </summary>
	public static SpeciesSize GetSpeciesSizeForVariantID(int variant_id) 
	{
		foreach (ItemData data in itemData) 
		{
			if (data == null) continue;
			if (data.variantID == variant_id) 
			{
				return data.speciesSize;
			}
		}		
		return SpeciesSize.UNKNOWN;
	}

    /// <summary>
    /// True for placeholder entries as well, so a variant can exist here while its data is still in
    /// flight.
    /// </summary>
    public static bool DoesItemDataExist(int variant_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.variantID == variant_id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the entry exists and has an itemName. A missing entry is created and fetched
    /// as a side effect. An entry that exists but has no name returns false and triggers no new
    /// request, since it is assumed to be in flight. from_get_or_load stops GetOrLoadItemObject
    /// from recursing.
    /// </summary>
    public static bool IsItemLocalForVariant(int variant_id, bool load_object_too = false, bool from_get_or_load = false)
    {
        // Stays true only when no entry at all has the variant id; an unnamed placeholder clears
        // it, which stops a second request.
        bool needToCreateData = true;
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            
            if (data.variantID == variant_id)
            {
                needToCreateData = false;
                
                if (data.itemName != null)
                {
                    // A named entry with no object starts the bundle load only when the caller
                    // asked for the object and the call does not already come from
                    // GetOrLoadItemObject.
                    if (data.itemObject == null && load_object_too && !from_get_or_load) GetOrLoadItemObject(variant_id);
                    return true;
                }
            }
        }

        if (needToCreateData)
        {
            // The placeholder goes in before the request, so repeat calls made while the response
            // is pending find it and return false without requesting again.
            AddItemData(variant_id);
            
            if (load_object_too)
            {
                // FullyLoadItemObject parses the response and then asks GetOrLoadItemObject for
                // the bundle.
                NetworkManager.Singleton.GetSingleVariant(variant_id, FullyLoadItemObject);
            }
            else
            {
                // During UpdateMyUnlockedSets, fetches are batched into boot_time_variant_to_load
                // instead of being sent one by one.
                if (boot_time_variant_to_load == null)
                {
                    // Data only: UpdateItemDataWithVariantString just parses the response.
                    NetworkManager.Singleton.GetSingleVariant(variant_id, UpdateItemDataWithVariantString);
                }
                else
                {
                    boot_time_variant_to_load.Add(variant_id);
                }
            }
        }
        // False even right after a request is sent, because the response arrives asynchronously.
        return false;
    }
    
    // This is really used to tell if critter variant data has been grabbed
    // - Item data could be grabbed but we are waiting for variant data.
    public static bool IsAVariantDataLocalForItem(int item_id)
    {
        // Any variant of the item with a bundleURL counts, and only the variant paths store
        // bundleURL.
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.itemID == item_id && data.bundleURL != null)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// True once AddItemObjectData has stored an object for any variant of the item.
    /// </summary>
    public static bool IsAVariantObjectLocalForItem(int item_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.itemID == item_id && data.itemObject != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The flag name is inverted: it is true when the entry exists without an object, and then only
    /// the bundle load is needed. When there is no entry, one is created and the full variant is
    /// fetched.
    /// </summary>
    public static bool IsItemObjectLocalForVariant(int variant_id, bool load_object_too)
    {
        bool needToCreateData = false;
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            
            if (data.variantID == variant_id)
            {
                // The first entry with an object returns at once; an entry without one only
                // records that the data exists.
                if (data.itemObject != null) return true;
                
                needToCreateData = true;
            }
        }
        
        if (load_object_too)
        {
            if (needToCreateData)
            {
                // Data is present, so only the bundle is requested; GetOrLoadItemObject ignores
                // repeat calls once objectRequested is set.
                GetOrLoadItemObject(variant_id);
            }
            else
            {
                // No entry yet: a placeholder is created and the full variant is fetched, and
                // FullyLoadItemObject then loads the bundle.
                AddItemData(variant_id);
                NetworkManager.Singleton.GetSingleVariant(variant_id, FullyLoadItemObject);
            }
        }
        // With load_object_too false this is a pure query and starts no loads.
        return false;
    }
	
	/// <summary>
	/// Two passes use identical filters: the first counts the candidates, the second picks the
	/// find_num-th one. Both filters must stay in step or the pick can miss and return -1. Spheres
	/// 5 and 7 are always excluded.
	/// </summary>
	public static int GetRandomNonNativeVariant () {
		int cnt = 0;
		
		int curSphere = SphereManager.GetCurrentSphere();
		
		foreach (ItemData data in itemData)
        {
			if (data == null) continue;
			// Counted only: critters not for sale, spawnable without purchase or owned by anyone,
			// and outside the current sphere.
			if (data.type == ItemType.CRITTER)
			{
				if (!data.isForSale)
				{
					// GetOwnedIDForVariantID matches pets of any user, so a must-purchase critter
					// qualifies when any owned record for it is loaded.
					if (!(data.mustPurchaseToSpawn) || GetOwnedIDForVariantID(data.variantID) > 0) 
					{
						if (data.sphereID != curSphere)
						{
							if (data.sphereID != 5 && data.sphereID != 7)
							{
								cnt++;
							}
						}
					}
				}
			}
		}
		
		if (cnt > 0)
        {
			// Random.Range with int arguments excludes the maximum, so the index falls in
			// 0..cnt-1.
			int find_num = UnityEngine.Random.Range(0, cnt);
			int cur_cnt = 0;
			
			foreach (ItemData data in itemData)
	        {
	            if (data == null) continue;
				if (data.type == ItemType.CRITTER)
				{
					if (!data.isForSale)
					{
						if (!(data.mustPurchaseToSpawn) || GetOwnedIDForVariantID(data.variantID) > 0) 
						{
							if (data.sphereID != curSphere)
							{
								if (data.sphereID != 5 && data.sphereID != 7)
								{
									// Example: three entries pass and find_num is 2; the counter
									// reaches 2 at the third passing entry, whose variant id is
									// returned.
									if (find_num == cur_cnt)
									{
										return data.variantID;
									}
									
						            cur_cnt++;
								}
							}
						}
					}
				}
	        }
        }

		// Reached when no critter passes the filters, or when the second pass ends without
		// reaching find_num.
		return -1;
    }
	
	
    /// <summary>
    /// Uniform pick among the local variants of an item; returns -1 when none are loaded.
    /// </summary>
    public static int GetRandomVariantForItem (int item_id) 
    {
        // Every entry with the item id counts, whether its data is fully parsed or not.
        int cnt = 0;

        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.itemID == item_id)
            {
                cnt++;
            }
        }

        if (cnt > 0)
        {
            int find_num = UnityEngine.Random.Range(0, cnt);
            int cur_cnt = 0;
            
            foreach (ItemData data in itemData)
            {
                if (data == null) continue;
                if (data.itemID == item_id)
                {
                    // Example: two variants of the item and find_num 1 return the second one in
                    // itemData order.
                    if (find_num == cur_cnt)
                    {
                        return data.variantID;
                    }
                    cur_cnt++;
                }
            }
        }

        return -1;
    }
    
    public static int GetItemID(int variant_id)
    {
        // In preview mode this always returns -1.
        if (AppBase.Instance.RunningAsPreview()) return -1;
        
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.variantID == variant_id)
            {
                return data.itemID;
            }
        }
        // Placeholder entries also hold itemID -1, so -1 may mean either no entry or data still in
        // flight.
        return -1;
    }
    
    /// <summary>
    /// Only entries parsed by _UpdateItemDataWithVariants carry itemUrlKey, so items known only
    /// from the item-string path are not found.
    /// </summary>
    public static int GetItemIDFromUrlKey(string url_key)
    {
        if (url_key == null || url_key.Length <= 0)
        {
            return -1;
        }
        
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            
            if (data.itemUrlKey != null && data.itemUrlKey.Equals(url_key))
            {
                return data.itemID;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Like GetItemIDFromUrlKey, this matches only variants parsed by _UpdateItemDataWithVariants.
    /// </summary>
    public static int GetVariantIDFromUrlKey(string url_key)
    {
        if (url_key == null || url_key.Length <= 0)
        {
            return -1;
        }
        
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            
            if (data.variantUrlKey != null && data.variantUrlKey.Equals(url_key))
            {
                return data.variantID;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Returns the sphere of the first variant found for the item; -1 when the item has no entry.
    /// </summary>
    public static int GetSphereIDForItemID(int item_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.itemID == item_id)
            {
                return data.sphereID;
            }
        }
        return -1;
    }

    /// <summary>
    /// -1 when the variant has no entry. The collected and owned counters rely on this to leave out
    /// pets whose data is missing.
    /// </summary>
    public static int GetSphereIDForVariantID (int variant_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            
            if (data.variantID == variant_id)
            {
                return data.sphereID;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// A placeholder entry also returns null until a parse fills variantName.
    /// </summary>
    public static string GetVariantName(int variant_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.variantID == variant_id)
            {
                return data.variantName;
            }
        }
        return null;
    }

    /// <summary>
    /// The bundle URL is non-null only after a variant parse found a "unity" file;
    /// GetOrLoadItemObject passes it to the bundle loader.
    /// </summary>
    public static string GetItemURL(int variant_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.variantID == variant_id)
            {
                return data.bundleURL;
            }
        }
        return null;
    }

    /// <summary>
    /// Null both when there is no entry and when the bundle has not loaded yet.
    /// </summary>
    public static UnityEngine.Object GetItemObjectForVariant(int variant_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.variantID == variant_id)
            {
                return data.itemObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first variant entry of the item, which may be a placeholder.
    /// </summary>
    public static ItemData GetItemDataForItem(int item_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.itemID == item_id)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Central lookup used by most of the class; it returns placeholders too, so fields may still
    /// be unset.
    /// </summary>
    public static ItemData GetItemDataForVariant(int variant_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.variantID == variant_id)
            {
                return data;
            }
        }
        return null;
    }
    
    public static string GetVariantImageURL(int variant_id)
    {
        // Wraps GetItemDataForVariant so callers get null instead of a null-reference error when
        // the variant is unknown.
        ItemData data = GetItemDataForVariant(variant_id);
        
        if (data != null)
        {
            return data.variantImageURL;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Stores the object on every entry with a matching variant id. item_object must be a
    /// GameObject, or go is null and GetComponent throws.
    /// </summary>
    public static void AddItemObjectData(int variant_id, UnityEngine.Object item_object, AssetBundle asset_bundle)
    {
        foreach (ItemData data in itemData)
        {
            if (data == null) continue;
            if (data.variantID == variant_id)
            {
                GameObject go = item_object as GameObject;
                // The prefab's PelranoItemData build string is only logged; a missing component or
                // empty string logs the "NO VERSION DEFINED" line.
                PelranoItemData item_data = go.GetComponent<PelranoItemData>();
                if (item_data != null && item_data.buildInfoString != null && item_data.buildInfoString.Length > 0)
                {
                    Log.Main.Info("ItemBuildString:: " + go.name + " :: " + item_data.buildInfoString);
                }
                else
                {
                    Log.Main.Info("ItemBuildString:: " + go.name + " :: NO VERSION DEFINED");
                }
                // The bundle is kept alongside the object on the entry.
                data.itemObject = item_object;
                data.assetBundle = asset_bundle;
                
                // Collection sets that contain this item or variant can now count its object as
                // local.
                CollectionSetSingleObjectReceived(data.itemID, variant_id);
            }
        }
    }

    /// <summary>
    /// Returns null while loading. objectRequested makes sure the bundle is requested at most once
    /// per variant. If the data itself is missing, the full variant fetch in IsItemLocalForVariant
    /// takes over instead.
    /// </summary>
    public static UnityEngine.Object GetOrLoadItemObject(int variant_id)
    {
        // Returns the stored object at once when it exists; otherwise it may start a load and
        // returns null for this call.
        UnityEngine.Object the_object = GetItemObjectForVariant(variant_id);

        if (the_object == null)
        {
            // When the entry is missing, this call creates it and fetches the variant through
            // FullyLoadItemObject, which later calls back here to start the bundle load.
            if (!IsItemLocalForVariant(variant_id, true, true))
            {
                return null;
            }

            ItemData data = GetItemDataForVariant(variant_id);
            if (data.objectRequested)
            {
                return null;
            }
            // Set before the request goes out, so calls made while the bundle downloads return
            // null without a second download.
            data.objectRequested = true;
            string url = GetItemURL(variant_id);
            // The download is started with the variant id, so the loaded object can be matched
            // back to its entry.
            NetworkManager.Singleton.LoadCritterAssetBundle(url, variant_id);
        }

        return the_object;
    }
    /* ------------------------------------
    // LOAD SINGLE/MELTPUP OF ITEM DATA
    ------------------------------------ */

    public static void SingleVariantPurchased(int variant_id)
    {
        DebugDisplay.AddDebugText("DBMANAGER - SINGLE VARIANT PURCHASED");
        // Marks the moment as pending before the owned-item update arrives, so
        // IsOwnershipMomentActive already reports true.
        ownershipMomentWillBeActive = true;
        // Asks for both data and object, so the purchased critter's bundle loads as soon as its
        // data is local.
        IsItemLocalForVariant(variant_id, true, false);
    }

    /// <summary>
    /// Collects distinct positive variant ids from seabed objects in the scene into one batch
    /// request.
    /// </summary>
    public static void RequestAllSeabedItemData()
    {
        List<int> get_ids = new List<int>();

        // Unity's FindObjectsOfType returns only active loaded objects, so inactive seabed pieces
        // are not requested.
        PelranoItemData[] item_array = UnityEngine.Object.FindObjectsOfType(typeof(PelranoItemData)) as PelranoItemData[];
        foreach (PelranoItemData pelrano_item in item_array)
        {
            // Ids of zero or below mean no variant is assigned, and they are skipped.
            if (pelrano_item == null || pelrano_item.variantID <= 0) continue;
            
            // Each variant id goes into the batch only once, however many scene objects share it.
            if (!get_ids.Contains(pelrano_item.variantID))
            {
                get_ids.Add(pelrano_item.variantID);
            }
        }

        // No request is sent when the scene has no seabed objects with variant ids.
        if (get_ids.Count > 0)
        {
            NetworkManager.Singleton.GetMultipleVariants(get_ids, UpdateItemDataWithVariants);
        }
    }

    /// <summary>
    /// Resets the per-round flag and counter of every variant in the sphere; weightSatisfiedCnt is
    /// left unchanged.
    /// </summary>
    public static void ClearVariantWeightsSatisfiedForSphere(int sphere_id)
    {
        foreach (ItemData data in itemData)
        {
            if (data.sphereID == sphere_id)
            {
                data.weightWasSatisfied = false;
                data.curWeightCnt = 0;
            }
        }
    }
    
    /// <summary>
    /// Once every spawnable critter in the sphere has met its weight, all the counters reset so a
    /// new round starts. Must-purchase variants count only in TrueBlu spheres where the player owns
    /// one.
    /// </summary>
    public static void UpdateVariantWeightsSatisfiedForSphere(int sphere_id)
    {
        bool allSatisfied = true;
        // The sphere data is used without a null check.
        SphereData sphere_data = SphereDataManager.GetData(sphere_id);
        
        foreach (ItemData data in itemData)
        {
            // Every variant is included in the check unless it is a must-purchase variant.
            bool test = true;
            if (data.mustPurchaseToSpawn)
            {
                test = false;
                
                if (sphere_data.isTrueBlu)
                {
                    int owned_id = GetOwnedIDForVariantID(data.variantID);
                    if (owned_id > 0) test = true;
                }
            }
            
            // Example: in a sphere with two spawnable critters where one has weightWasSatisfied
            // false, allSatisfied turns false and nothing is reset.
            if (test && data.type == ItemType.CRITTER && data.sphereID == sphere_id && !data.weightWasSatisfied)
            {
                allSatisfied = false;
            }
        }
        
        if (allSatisfied)
        {
            ClearVariantWeightsSatisfiedForSphere(sphere_id);
        }
    }
    
    /* ------------------------------------
    // VARIANT SCHOOLING
    ------------------------------------ */
    public static int GetSchoolingID(string url_key, SchoolingType type)
    {
        // Resolves a schooling url key to an id in the table that matches the type; any key not
        // found gives -1.
        switch (type)
        {
            case SchoolingType.PARENT:
                return ParentDataManager.GetParentIDForName(url_key);

            case SchoolingType.ITEM:
                return GetItemIDFromUrlKey(url_key);

            case SchoolingType.VARIANT:
                return GetVariantIDFromUrlKey(url_key);
        
            default:
                // Any type outside the three handled cases falls through to the -1 return below
                // after this log line.
                log.Error("SERVER DB: Variant Schooling Type Invalid.");
                break;
        }
        return -1;
    }

    // NEW VARIANT ENTERED SPHERE

    public static void VariantEnteredScene(int variant_id)
    {
        // Only records the variant while a new-variant event window is open; the user's tagged
        // (clicked) variants stand for the clicked-status cookie CheckNewVariantClickedStatus reads.
        if (EventStreamManager.isEventStreamStarted && EventStreamManager.isNewVariantEventOpen)
        {
            // The variant is recorded before the check, because CheckNewVariantClickedStatus reads
            // the static field and not an argument.
            variantIDEnteredScene = variant_id;
            CheckNewVariantClickedStatus(UserManager.MyUser.taggedVariantIDs.Contains(variant_id) ? variant_id.ToString() : null);
        }
        else 
        {
        }
    }
    
    public static void CheckNewVariantClickedStatus(string the_cookie)
    {
        // Fires only when no cookie came back, meaning no clicked status is known for the variant.
        if (the_cookie == null && variantIDEnteredScene != -1)
        {
            DebugDisplay.AddDebugText("NEW VARIANT ENTERED SPHERE CLICKED STATUS NOT RECEIVED");
            
            // The null cookie and the stored variant id are passed on, so the created event object
            // points at the critter that just entered.
            EventStreamManager.CreateEventStreamObjectNewVariant("A fish you have not clicked-on has entered the Sphere! Click here to find it!", the_cookie, variantIDEnteredScene);
        }
    }
    
    // The item entered the scene
    public static void ItemEnteredScene(CritterInfo critter)
    {
        // dbOwnedID -1 marks a critter that is not a pet; only pets are checked against the owned
        // records.
        int variant_id = critter.dbVariantID;
        int owned_id = critter.dbOwnedID;
        
        // An owned critter with no local ownership record is removed from the scene unless it is a
        // wanderer.
        if (owned_id != -1)
        {
            OwnedItemData data = GetOwnedItemData(owned_id);

            if (data == null)
            {
                if (critter.waldoData == null || !critter.waldoData.isWanderer)
                {
                    // A wanderer may lack a local owned record and is allowed to stay.
                    SimInstance.Instance.LeaveScene(critter, false);
                }
            }
            else 
            {
                // inScene is set for any user's pet with a local record, but the arrival event
                // below fires only for the local user's pets.
                data.inScene = true;
            
                // Arrival callbacks are held back for the first 10 s of the sphere sim and during
                // travel-camera moves, so the initial population does not fire them.
                if (data.userID == UserManager.MyUser.userID && SimInstance.Instance.realTimeRunningSimInSphere > 10f &&
                    !CameraManager.IsInTravelCamera())
                {
                    if (ClientCritterArrived != null)
                    {
                        ClientCritterArrived(data.variantID, data.ownedID);
                    }
                }
            }
        }
        else 
        {
            // Only critters that are not pets go through the new-variant event check.
            VariantEnteredScene(variant_id);
        }
            
        // Checked before this critter is counted, so a count of 0 means it is the first of its
        // variant.
        if (SimInstance.Instance.GetNumCrittersOfVariantInPopulation(variant_id) == 0)
        {
            if (VariantIsNowInScene != null)
            {
                VariantIsNowInScene(variant_id);
            }
        }
        
        // A collected variant is marked present in the scene when any critter of it enters, owned
        // or not.
        CollectedItemData collected_item_data = GetCollectedItemForVariant(variant_id);
        if (collected_item_data != null)
        {
            collected_item_data.inScene = true;
        }
    }

    // The item left the scene
    public static void ItemExitedScene(int owned_id, int variant_id)
    {
        // As in ItemEnteredScene, -1 marks a critter that is not a pet, and then the owned-record
        // updates are skipped.
        if (owned_id != -1)
        {
            OwnedItemData data = GetOwnedItemData(owned_id);
            
            // Only the local user's pets are updated. Leaving the scene marks the pet as shared
            // and stamps its last-roam times.
            if (data != null && data.userID == UserManager.MyUser.userID)
            {
                data.inScene = false;
                data.shared = true;
                
                // Two clocks are stamped: the server time records when the pet last roamed, and
                // the realtime seconds since startup record when it last left the sphere.
                data.lastRoamedDateTime = StartupObject.ServerTime;
                data.lastInSphereTime = Time.realtimeSinceStartup;
                
                if (SimInstance.Instance.realTimeRunningSimInSphere > 10f &&
                    !CameraManager.IsInTravelCamera())
                {
                    if (ClientCritterLeft != null)
                    {
                        ClientCritterLeft(data.variantID, data.ownedID);
                    }
                }
            }
        }
        
        // check to see if no sim has the variant anymore and notify listeners if so
        if (SimInstance.Instance.GetNumCrittersOfVariantInPopulation(variant_id) == 0)
        {
            if (VariantIsNowNotInScene != null)
            {
                VariantIsNowNotInScene(variant_id);
            }
        }

        // A collected variant is marked out of the scene only when no critter of that variant is
        // left.
        CritterInfo info = SimInstance.Instance.GetCritterWithVariantId(variant_id);
        if (info == null)
        {
            CollectedItemData collected_item_data = GetCollectedItemForVariant(variant_id);
            if (collected_item_data != null)
            {
                collected_item_data.lastInSphereTime = Time.realtimeSinceStartup;
                collected_item_data.inScene = false;
            }
        }
    }
    
    /* ------------------------------------
    // COLLECTED ITEM DATA
    ------------------------------------ */
    public static int GetTotalCollectedItems()
    {
        // Counts entries, including any null entries the other collected queries skip.
        return collectedItems.Count;
    }

    public static CollectedItemData GetCollectedItemForVariant(int variant_id)
    {
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            
            if (test.variantID == variant_id)
            {
                return test;
            }
        }
        return null;
    }

    /// <summary>
    /// Each collected variant is placed by looking up its sphere in itemData, so a collected
    /// variant with no loaded data gives -1 and is not counted.
    /// </summary>
    public static int GetTotalCollectedItemsForCurrentSphere(bool include_limited_edition)
    {
        int total = 0;
        
        int sphere_id = SphereManager.GetCurrentSphere();

        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            if (!include_limited_edition && IsVariantLimitedEdition(test.variantID)) continue;
            
            if (sphere_id == GetSphereIDForVariantID(test.variantID))
            {
                total++;
            }
        }

        return total;
    }
    
    /// <summary>
    /// Variants the local user owns are left out, so only collected but unowned variants of the
    /// current sphere count.
    /// </summary>
    public static int GetTotalCollectedUnownedItemsForCurrentSphere(bool include_limited_edition)
    {
        int total = 0;

        int sphere_id = SphereManager.GetCurrentSphere();
        
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            if (!include_limited_edition && IsVariantLimitedEdition(test.variantID)) continue;
            
            if (IsVariantOwned(test.variantID, true)) continue;
            
            if (sphere_id == GetSphereIDForVariantID(test.variantID))
            {
                total++;
            }
        }

        return total;
    }

    /// <summary>
    /// Returns the first collected variant of the item; -1 when nothing of the item is collected.
    /// </summary>
    public static int GetVariantIDForCollectedItem(int item_id)
    {
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            if (test.itemID == item_id)
            {
                return test.variantID;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// The false argument keeps IsItemObjectLocalForVariant a pure query, so only variants whose
    /// object is already loaded can be returned.
    /// </summary>
    public static int GetVariantIDForCollectedItemAndObjectIsLocal(int item_id)
    {
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            if (test.itemID == item_id && IsItemObjectLocalForVariant(test.variantID, false))
            {
                return test.variantID;
            }
        }
        return -1;
    }

    /// <summary>
    /// True when any variant of the item is collected.
    /// </summary>
    public static bool IsItemCollected(int item_id)
    {
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            if (test.itemID == item_id)
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsVariantCollected(int variant_id)
    {
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            if (test.variantID == variant_id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only the first matching entry is marked shared.
    /// </summary>
    public static void CollectedVariantIsShared(int variant_id)
    {
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            if (test.variantID == variant_id)
            {
                test.shared = true;
                return;
            }
        }
    }

    public static void CollectedVariantIsNoLongerShared(int variant_id)
    {
        foreach (CollectedItemData test in collectedItems)
        {
            if (test == null) continue;
            
            if (test.variantID == variant_id)
            {
                // Listeners are notified before the flag is cleared.
                DynamicCritterManager.CollectedItemsChanged();
                test.shared = false;
                return;
            }
        }
    }
    
    
    /* ------------------------------------
    // OWNED ITEM DATA
    ------------------------------------ */

    public static void OwnershipMomentComplete ()
    {
        // Both flags are cleared first; they come back on only if a queued pet is found below.
        ownershipMomentActive = false;
        ownershipMomentWillBeActive = false;

        foreach (OwnedItemData owned_item_data in ownedItems)
        {
            // Only the first pet waiting for a name is promoted, so queued pets go through the
            // naming panel one at a time.
            if (owned_item_data.waitingToName)
            {
                ownershipMomentActive = true;
                owned_item_data.waitingToName = false;
                owned_item_data.newlyAquired = true;
                GUIGraffitiManager.TriggerNameVariantPanel(owned_item_data.ownedID, owned_item_data.variantID);
                break;
			}
		}
	}

    /// <summary>
    /// Ignores the pending purchase flag, unlike IsOwnershipMomentActive.
    /// </summary>
    public static bool IsOwnershipMomentActiveRaw()
    {
        return ownershipMomentActive;
    }

    public static bool IsOwnershipMomentActive()
    {
        // True during a moment on screen and also between a purchase and the arrival of the new
        // owned record.
        return (ownershipMomentActive || ownershipMomentWillBeActive);
    }

    public static int GetTotalOwnedItems()
    {
        // Counts owned records of every user in the list.
        return ownedItems.Count;
    }
    
    /// <summary>
    /// A pet whose variant data is not loaded gives sphere -1 and is not counted.
    /// </summary>
    public static int GetTotalOwnedItemsForCurrentSphere()
    {
        int total = 0;

        int sphere_id = SphereManager.GetCurrentSphere();

        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (sphere_id == GetSphereIDForVariantID(test.variantID))
            {
                total++;
            }
        }

        return total;
    }
    
    /// <summary>
    /// Counts pets of the variant across all users in ownedItems.
    /// </summary>
    public static int GetOwnedAmount (int variant_id)
    {
        int total = 0;

        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (test.variantID == variant_id)
            {
                total++;
            }
        }

        return total;
    }
    
    public static string GetOwnedItemName (int owned_id)
    {
        // Owned ids are positive, so zero or below returns null without a scan.
        if (owned_id <= 0) return null;
        
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (test.ownedID == owned_id)
            {
                return test.name;
            }
        }
            
        return null;
    }

    public static OwnedItemData GetOwnedItemData(int owned_id)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (test.ownedID == owned_id)
            {
                return test;
            }
        }
        return null;
    }

    /// <summary>
    /// -1 when no owned record has the id.
    /// </summary>
    public static int GetUserId(int owned_id)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (test.ownedID == owned_id)
            {
                return test.userID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Any user's pet of any variant of the item counts.
    /// </summary>
    public static bool IsItemOwned(int item_id)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (test.itemID == item_id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With local_user true, other users' pets are skipped before the variant is compared.
    /// </summary>
    public static bool IsVariantOwned(int variant_id, bool local_user)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;

            if (local_user && test.userID != UserManager.MyUser.userID) continue;
            
            if (test.variantID == variant_id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any user's pet of the variant counts once ItemEnteredScene has set inScene.
    /// </summary>
    public static bool IsOwnedVariantInScene(int variant_id)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (test.variantID == variant_id && test.inScene) return true;
        }
        return false;
    }

    /// <summary>
    /// First step of a share refresh: clear every newSharedValue, mark the shared pets with
    /// OwnedItemIsShared, then copy with ApplyOwnedItemsNewSharedValues. Pets not marked in between
    /// end up unshared.
    /// </summary>
    public static void ClearOwnedItemsNewSharedValues()
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            test.newSharedValue = false;
        }
    }

    /// <summary>
    /// Pets still new or waiting for a name are never marked shared, whatever the server value.
    /// </summary>
    public static void ApplyOwnedItemsNewSharedValues()
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            
            if (test.newlyAquired || test.waitingToName)
            {
                test.shared = false;
            }
            else
            {
                test.shared = test.newSharedValue;
            }
        }
    }

    /// <summary>
    /// Ids of zero or below are ignored. A pet that is new or still waiting for a name is not
    /// marked, and the scan moves on to later entries.
    /// </summary>
    public static void OwnedItemIsShared(int owned_id)
    {
        if (owned_id <= 0) return;
        
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            
            if (test.ownedID == owned_id)
            {
                if (!test.newlyAquired && !test.waitingToName)
                {
                    test.shared = true;
                    test.newSharedValue = true;
                    return;
                }
            }
        }
    }
    
    /// <summary>
    /// Two-pass uniform pick among the local user's unshared pets from other spheres. Both filters
    /// must match.
    /// </summary>
    public static OwnedItemData GetRandomOwnedCritterToShare () 
    {
        int sphere_id = SphereManager.GetCurrentSphere();
        int cnt = 0;

        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            
            if (test.shared) continue;

            if (test.userID != UserManager.MyUser.userID) continue;

            // A pet whose variant data is missing gives sphere -1, so it stays a candidate unless
            // the current sphere is -1.
            if (GetSphereIDForVariantID(test.variantID) == sphere_id) continue;

            cnt++;
        }

        if (cnt > 0)
        {
            int cur_test = 0;
            // Example: three candidates give find_test 0, 1 or 2, and the second pass returns the
            // candidate at that position.
            int find_test = UnityEngine.Random.Range(0, cnt);

            foreach (OwnedItemData test in ownedItems)
            {
                if (test == null) continue;
                
                if (test.shared) continue;

                if (test.userID != UserManager.MyUser.userID) continue;
                
                if (GetSphereIDForVariantID(test.variantID) == sphere_id) continue;

                if (find_test == cur_test)
                {
                    return test;
                }

                cur_test++;
            }
        }

        return null;
    }

    public static void NameOwnedItem(int owned_id, string name)
    {
        // All duplicate ownedID entries get renamed, and the change event fires once for each.
        foreach (OwnedItemData data in ownedItems)
        {
            if (data == null) continue;
            
            if (data.ownedID == owned_id)
            {
                data.name = name;
                
                // Only a pet currently simulated gets its on-screen name updated; the record
                // itself is renamed either way.
                CritterInfo critter = SimInstance.Instance.GetOwnedCritterWithOwnedID(data.ownedID);
                if (critter != null)
                {
                    // Assigning null clears hasName, so a name can also be removed here.
                    critter.hasName = (data.name != null);
                    critter.fishNameObject.UpdateCritterNameText(data.name);
                    PelranoLog.Ben("DatabaseManager - NameOwnedItem - FISH NAME UPDATED TO = " + name);
                }
                
                DynamicCritterManager.OwnedItemsChanged(1);
            }
        }
    }
    // Should only be tested on if the animal is the same type as the last animal clicked
    public static int GetOwnedIDForVariantIDNotInScene(int variant_id)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            
            // Returns the first pet of the variant not in the scene, from any user; -1 when every
            // such pet is in the scene.
            if (!test.inScene && test.variantID == variant_id) return test.ownedID;
        }
        
        return -1;
    }
    /// <summary>
    /// Returns the first match from any user, not only the local one.
    /// </summary>
    public static int GetOwnedIDForVariantID(int variant_id)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            // -1 means no owned record of the variant is loaded; GetRandomNonNativeVariant and
            // UpdateVariantWeightsSatisfiedForSphere test for ids above 0.
            if (test.variantID == variant_id) return test.ownedID;
        }
        
        return -1;
    }
    
    public static int GetVariantIDForOwnedID(int owned_id)
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            // Reverse lookup from owned id to variant id; -1 when no record matches.
            if (test.ownedID == owned_id) return test.variantID;
        }
        
        return -1;
    }

    public static bool IsOwnedItemNewlyAquired(int owned_id)
    {
        // In preview mode no pet is ever reported as newly acquired.
        if (AppBase.Instance.RunningAsPreview()) return false;
        
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            if (test.ownedID == owned_id)
            {
                return test.newlyAquired;
            }
        }
        return false;
    }

    public static bool IsOwnedItemNewlyAquired()
    {
        if (AppBase.Instance.RunningAsPreview()) return false;
        
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            // True as soon as any pet is still flagged as new.
            if (test.newlyAquired)
            {
                return true;
            }
        }
        return false;
    }

    public static void ClearAllNewlyAquired()
    {
        foreach (OwnedItemData test in ownedItems)
        {
            if (test == null) continue;
            
            test.newlyAquired = false;
        }
        // The SphereManager list of owned ids to spawn is emptied together with the flags.
        SphereManager.spawnOwnedIDs.Clear();
        SphereManager.spawnOwnedIDs.TrimExcess();
    }

    /// <summary>
    /// Returns true only for a record new to this client with no ownedMomentAt. While a moment is
    /// already showing, such a pet is queued as waitingToName and returns false. The Hashtable
    /// casts throw if a key is missing or holds another type.
    /// </summary>
    public static bool UpdateSingularOwnedItem (Hashtable item)
    {
        if (item == null) return false;
        
        bool brandNew = false;
        
        // Both ids are unboxed straight from the Hashtable, so each must be stored as an int.
        int userownedvariantid = (int)item["userownedvariantid"];
        int itemvariantid = (int)item["itemvariantid"];
        
        // A zero in either id means the row is not usable and is skipped.
        if (userownedvariantid == 0 || itemvariantid == 0)
        {
            return false;
        }

        // Makes sure item data is requested first, so GetItemID and itemData may still be -1 or
        // unnamed.
        IsItemLocalForVariant(itemvariantid, false, false);
        
        OwnedItemData data = GetOwnedItemData(userownedvariantid);

        if (data == null)
        {
            OwnedItemData new_owned = new OwnedItemData();
            new_owned.ownedID = userownedvariantid;
            new_owned.userID = (int)item["userid"]; 
            // If the variant data has not arrived, itemID is stored as -1 and is not updated later
            // by this method.
            new_owned.itemID = GetItemID(itemvariantid);
            new_owned.variantID = itemvariantid;
            new_owned.shared = false;
            new_owned.inScene = false;
            new_owned.addedPurchaseAmountIntoSphereTotal = false;
            IsItemLocalForVariant(itemvariantid, false, false);
            // ItemData is a reference type, so this link is the same placeholder that the pending
            // response fills in later.
            new_owned.itemData = GetItemDataForVariant(itemvariantid);
            new_owned.birthPlace = (string)item["birthplace"];
            
            string owned_moment_at = (string)item["ownedMomentAt"];
            
            // An empty value or the zero timestamp means the pet's ownership moment has not been
            // shown yet. Example: with a moment already active, the pet gets waitingToName true
            // and newlyAquired false.
            if (owned_moment_at == null || owned_moment_at.Length <= 0 || owned_moment_at.Equals("0000-00-00 00:00:00"))
            {
                new_owned.newlyAquired = !ownershipMomentActive;
                new_owned.waitingToName = ownershipMomentActive;
            }
            else
            {
                new_owned.newlyAquired = false;
                new_owned.waitingToName = false;
            }
            
            new_owned.lastInSphereTime = 0f;
            new_owned.name = (string)item["name"];
            
            if (new_owned.newlyAquired)
            {
                brandNew = true;
                
                // Name fallback order is the server name, then the variant name, then the nickname
                // form below.
                if (new_owned.name == null || new_owned.name.Length <= 0)
                {
                    new_owned.name = GetVariantName(itemvariantid);
                }

                if (new_owned.name == null || new_owned.name.Length <= 0)
                {
                    // Fallback name: up to the first five characters of the nickname plus "'s
                    // Fish".
                    if (UserManager.MyUser.nickname.Length > 5)
                        new_owned.name = UserManager.MyUser.nickname.Substring(0, 5) + "'s Fish";
                    else 
                        new_owned.name = UserManager.MyUser.nickname + "'s Fish";
                }

                // The first new pet starts the ownership moment, so the later ones in the same
                // batch queue up for naming.
                if (!ownershipMomentActive)
                {
                    ownershipMomentActive = true;
                    ownershipMomentWillBeActive = false;
                }
            }
            
            bool foundVariant = false;
            
            // update choice variant
            foreach (int choice_variant_id in playerChoiceVariants)
            {
                // The loop sets only a found flag, and the single Remove happens after it.
                if (choice_variant_id == itemvariantid) 
                {
                    foundVariant = true;
                }
            }
            
            if (foundVariant)
            {
                // Buying a variant removes it from the player-choice list; Remove drops only one
                // occurrence.
                playerChoiceVariants.Remove(itemvariantid);
            }

            // Only brand-new records are added; an existing record never gets a second entry.
            ownedItems.Add(new_owned);
        }
        else if (data.name == null || data.name.Length <= 0)
        {
            // An existing record only takes the server name when it has none of its own, so a name
            // set locally is kept.
            data.name = (string)item["name"];
        }
        
        // True only when the record is new and was not queued, so queued pets are not counted by
        // UpdateOwnedItems.
        return brandNew;
    }
    
    public static bool UpdateSingularOwnedItem_OLD(JSONObject jitem)
    {
        if (jitem == null) return false;
        
        bool brandNew = false;
        
        // Reads the owned id from "id" rather than from "userownedvariantid" as the Hashtable path
        // does.
        int userownedvariantid = JSONObject.LookupInt(jitem, "id");
        int itemvariantid = JSONObject.LookupInt(jitem, "itemvariantid");
        
        if (userownedvariantid == 0 || itemvariantid == 0)
        {
            return false;
        }

        IsItemLocalForVariant(itemvariantid, false, false);
        
        OwnedItemData data = GetOwnedItemData(userownedvariantid);

        if (data == null)
        {
            // Unlike UpdateSingularOwnedItem, any record new to the list returns true here,
            // including queued ones.
            brandNew = true;
            OwnedItemData new_owned = new OwnedItemData();
            new_owned.ownedID = userownedvariantid;
            new_owned.userID = JSONObject.LookupInt(jitem, "userid"); 
            new_owned.itemID = GetItemID(itemvariantid);
            new_owned.variantID = itemvariantid;
            new_owned.shared = false;
            new_owned.inScene = false;
            new_owned.addedPurchaseAmountIntoSphereTotal = false;
            IsItemLocalForVariant(itemvariantid, false, false);
            new_owned.itemData = GetItemDataForVariant(itemvariantid);
            new_owned.birthPlace = JSONObject.Lookup(jitem, "birthplace");
            
            string last_roamed_at = JSONObject.Lookup(jitem, "lastRoamedAt");
            
            if (last_roamed_at == null || last_roamed_at.Length <= 0 || last_roamed_at.Equals("0000-00-00 00:00:00"))
            {
                // With no roam time known, a random time within the past day is used, so pets
                // don't all count as roamed at the same moment.
                new_owned.lastRoamedDateTime = StartupObject.ServerTime.AddSeconds(UnityEngine.Random.Range(-86400, 0));
            }
            else
            {
                CultureInfo cur_info = System.Globalization.CultureInfo.InvariantCulture;
                // The invariant culture keeps the parse independent of the device's locale, and
                // AdjustToUniversal converts the result to UTC.
                new_owned.lastRoamedDateTime = System.DateTime.Parse(last_roamed_at, cur_info, DateTimeStyles.AdjustToUniversal);
            }
            
            string owned_moment_at = JSONObject.Lookup(jitem, "ownedMomentAt");
            
            if (owned_moment_at == null || owned_moment_at.Length <= 0 || owned_moment_at.Equals("0000-00-00 00:00:00"))
            {
                new_owned.newlyAquired = !ownershipMomentActive;
                new_owned.waitingToName = ownershipMomentActive;
            }
            else
            {
                new_owned.newlyAquired = false;
                new_owned.waitingToName = false;
            }
            
            new_owned.lastInSphereTime = 0f;
            new_owned.name = JSONObject.Lookup(jitem, "name");
            
            if (new_owned.newlyAquired)
            {
                if (new_owned.name == null || new_owned.name.Length <= 0)
                {
                    new_owned.name = GetVariantName(itemvariantid);
                }
                
                if (new_owned.name == null || new_owned.name.Length <= 0)
                {
                    if (UserManager.MyUser.nickname.Length > 5)
                        new_owned.name = UserManager.MyUser.nickname.Substring(0, 5) + "'s Fish";
                    else 
                        new_owned.name = UserManager.MyUser.nickname + "'s Fish";
                }

                if (!ownershipMomentActive)
                {
                    ownershipMomentActive = true;
                    ownershipMomentWillBeActive = false;
                }
            }
            
            bool foundVariant = false;
            
            // update choice variant
            foreach (int choice_variant_id in playerChoiceVariants)
            {
                if (choice_variant_id == itemvariantid) 
                {
                    foundVariant = true;
                }
            }
            
            if (foundVariant)
            {
                playerChoiceVariants.Remove(itemvariantid);
            }

            ownedItems.Add(new_owned);
        }
        else if (data.name == null || data.name.Length <= 0)
        {
            data.name = JSONObject.Lookup(jitem, "name");
        }
        
        return brandNew;
    }

    public static void UpdateOwnedItems_PHORK(JSONObject owned_items_json)
    {
        bool update_visitor_visits_panel = false;
        // The owned list sits under "userownedvariants"; a response without it returns before the
        // init flags are set.
        JSONObject jsonObj = owned_items_json.GetField("userownedvariants");
        if (jsonObj == null) return;
        foreach (JSONObject owned_item in jsonObj.list)
        {
            // Any new pet in the list triggers the update.
            update_visitor_visits_panel |= UpdateSingularOwnedItem_OLD(owned_item);
        }
        
        if (update_visitor_visits_panel)
        {
            // Reports a count of 1 whatever number of new pets was found.
            DynamicCritterManager.OwnedItemsChanged(1);
        }

        ownedItemsInited = true;
        if (!ownedItemsFirstLoadComplete)
        {
            ownedItemsFirstLoadComplete = true;
        }
    }
    
    /// <summary>
    /// The foreach casts each element to Hashtable, so any other element type throws; a null
    /// element is passed on and returns false.
    /// </summary>
    public static void UpdateOwnedItems(ArrayList newOwnedItems)
    {
        int new_item_count = 0;

        foreach (Hashtable owned_item in newOwnedItems)
        {
            new_item_count += (UpdateSingularOwnedItem(owned_item) ? 1 : 0);
        }
        
        // Counts are reported only after the first load, so the initial owned list doesn't set off
        // the change notification.
        if (new_item_count > 0 && ownedItemsInited)
        {
            // Guarantees the moment flag is on when new pets were reported, since a queued pet
            // does not set it itself.
            if (!ownershipMomentActive) 
            {
                ownershipMomentActive = true;
                ownershipMomentWillBeActive = false;
            }
            
           DynamicCritterManager.OwnedItemsChanged(new_item_count);
        }

        // Set after the loop, so the very first list never passes the ownedItemsInited check
        // above.
        ownedItemsInited = true;
        if (!ownedItemsFirstLoadComplete)
        {
            ownedItemsFirstLoadComplete = true;
        }
    }

    public static void UpdateOwnedItems_OLD(JSONObject owned_items_json)
    {
        int new_item_count = 0;
        
        // Iterates the top-level JSON list directly, with no wrapping field.
        foreach (JSONObject owned_item in owned_items_json.list)
        {
            if (owned_item == null) continue;

            int userownedvariantid = JSONObject.LookupInt(owned_item, "userownedvariantid");
            int itemvariantid = JSONObject.LookupInt(owned_item, "itemvariantid");
            
            if (userownedvariantid == 0 || itemvariantid == 0)
            {
                continue;
            }

            IsItemLocalForVariant(itemvariantid, false, false);
            
            OwnedItemData data = GetOwnedItemData(userownedvariantid);

            if (data == null)
            {
                OwnedItemData new_owned = new OwnedItemData();
                new_owned.ownedID = userownedvariantid;
                new_owned.userID = JSONObject.LookupInt(owned_item, "userid"); 
                new_owned.itemID = GetItemID(itemvariantid);
                new_owned.variantID = itemvariantid;
                new_owned.shared = false;
                new_owned.inScene = false;
                new_owned.addedPurchaseAmountIntoSphereTotal = false;
                new_owned.birthPlace = JSONObject.Lookup(owned_item, "birthplace");
                IsItemLocalForVariant(itemvariantid, false, false);
                new_owned.itemData = GetItemDataForVariant(itemvariantid);

                // Only the local user's new pets are counted and get the newly-acquired or waiting
                // state.
                if (new_owned.userID == UserManager.MyUser.userID)
                {
                    new_item_count++;
                    new_owned.newlyAquired = !ownershipMomentActive;
                    new_owned.waitingToName = ownershipMomentActive;
                }
                else
                {
                    new_owned.newlyAquired = false;
                    new_owned.waitingToName = false;
                }
                
                new_owned.lastInSphereTime = 0f;
                
                new_owned.name = JSONObject.Lookup(owned_item, "name");

                if (new_owned.name == null || new_owned.name.Length <= 0)
                {
                    if (UserManager.MyUser.nickname.Length > 5)
                        new_owned.name = UserManager.MyUser.nickname.Substring(0, 5) + "'s Fish";
                    else 
                        new_owned.name = UserManager.MyUser.nickname + "'s Fish";
                }

                ownedItems.Add(new_owned);
            }
        }
        
        // Unlike UpdateOwnedItems, this notifies even on the first load and does not touch the
        // init flags.
        if (new_item_count > 0)
        {
            if (!ownershipMomentActive) 
            {
                ownershipMomentActive = true;
                ownershipMomentWillBeActive = false;
            }
            
            DynamicCritterManager.OwnedItemsChanged(new_item_count);
        }
    }

    /* ------------------------------------
    // PLAYLISTS
    ------------------------------------ */

    public static PlaylistData GetPlaylistData(int playlist_id)
    {
        // Returns the first playlist with the id; null when none exists yet.
        foreach (PlaylistData test in playlists)
        {
            if (test.listID == playlist_id)
            {
                return test;
            }
        }
        return null;
    }

    public static bool IsPlaylistDataLocal(int playlist_id)
    {
        foreach (PlaylistData test in playlists)
        {
            // A playlist counts as local only after UpdatePlaylists has filled it;
            // UpdateMasterPlaylist resets the flag.
            if (test.listID == playlist_id && test.allLocal)
            {
                return true;
            }
        }
        return false;
    }

    public static MasterPlaylistData GetMasterPlaylistData(int master_playlist_id)
    {
        foreach (MasterPlaylistData test in masterPlaylists)
        {
            if (test.masterID == master_playlist_id)
            {
                return test;
            }
        }
        return null;
    }

    public static bool IsMasterPlaylistDataLocal(int master_playlist_id)
    {
        foreach (MasterPlaylistData test in masterPlaylists)
        {
            if (test.masterID == master_playlist_id && test.allLocal)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first argument is an index into playlists. Out-of-range indexes return 0.
    /// </summary>
    public static int GetItemAmountInPlaylistIndex(int playlist_index, int variant_id)
    {
        if (playlist_index >= 0 && playlist_index < playlists.Count)
        {
            PlaylistData playlist = playlists[playlist_index];
            foreach (PlaylistItemData test in playlist.playlistItems)
            {
                if (test == null) continue;
                if (test.variantID == variant_id) 
                {
                return test.amount;
                }
            }
        }
        return 0;
    }

    private static void FilloutPlaylist(PlaylistData playlist, JSONObject list_json)
    {
        // Items are appended to the existing list, so callers either clear it or pass a new
        // playlist.
        playlist.sphereID = JSONObject.LookupInt(list_json, "sphereid");
        
        JSONObject items_json = list_json.GetField("items");
        if (items_json != null)
        {
            foreach (JSONObject item in items_json.list)
            {
                if (item == null) continue;
                int variant_id = JSONObject.LookupInt(item, "variantid");
                // Requests each variant's data so the playlist can be shown once the data arrives.
                IsItemLocalForVariant(variant_id, false, false);
                PlaylistItemData playlist_item = new PlaylistItemData();
                // The item id is copied as sent, separately from the variant's ItemData.
                playlist_item.itemID = JSONObject.LookupInt(item, "itemid");
                playlist_item.variantID = variant_id;
                playlist_item.amount = JSONObject.LookupInt(item, "amount");
                playlist.playlistItems.Add(playlist_item);
            }
        }
    }

    public static void UpdatePlaylists(JSONObject playlists_json)
    {
        JSONObject jsonObj = playlists_json.GetField("playlists");
        if (jsonObj == null) return;
        foreach (JSONObject list_json in jsonObj.list)
        {
            if (list_json == null ) continue;

            int listid = JSONObject.LookupInt(list_json, "id");
            bool found = false;

            foreach (PlaylistData playlist in playlists)
            {
                // Only the first playlist with the id is refilled; the found flag makes later
                // duplicates skip.
                if (!found && playlist.listID == listid)
                {
                    playlist.playlistItems.Clear();
                    FilloutPlaylist(playlist, list_json);
                    playlist.allLocal = true;
                    found = true;
                }
            }
            if (!found)
            {
                PlaylistData new_playlist = new PlaylistData();
                new_playlist.listID = listid;
                new_playlist.playlistItems = new List<PlaylistItemData>();
                FilloutPlaylist(new_playlist, list_json);
                new_playlist.allLocal = true;

                playlists.Add(new_playlist);
            }
        }

        // Master playlists become local once every playlist they reference has items. Ones already
        // local are not checked again.
        foreach (MasterPlaylistData master_playlist in masterPlaylists)
        {
            if (master_playlist == null) continue;
            if (!master_playlist.allLocal)
            {
                master_playlist.allLocal = true;
                foreach (int id in master_playlist.playlistIDs)
                {
                    // A referenced playlist that is missing or still empty keeps the master from
                    // becoming local.
                    if (!IsPlaylistDataLocal(id))
                    {
                        master_playlist.allLocal = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds each referenced playlist id to the master. The caller clears playlistIDs first for an
    /// existing master, and a new master starts with an empty list.
    /// </summary>
    private static void UpdateMasterPlaylist(MasterPlaylistData master_playlist, JSONObject master_json)
    {
        JSONObject jsonObj = master_json.GetField("playlists");
        if (jsonObj == null) return;
        
        // Referenced playlists are emptied and marked not local until UpdatePlaylists refills
        // them.
        master_playlist.allLocal = false;

        foreach (JSONObject list_json in jsonObj.list)
        {
            if (list_json == null ) continue;

            int listid = JSONObject.LookupInt(list_json, "id");
            bool found_local = false;

            foreach (PlaylistData playlist in playlists)
            {
                if (!found_local && playlist.listID == listid)
                {
                    playlist.playlistItems.Clear();
                    playlist.allLocal = false;
                    found_local = true;
                }
            }

            // The id is recorded even when it repeats within one response.
            master_playlist.playlistIDs.Add(listid);

            // A playlist first seen here is created empty and not local, as a slot for
            // UpdatePlaylists to fill.
            if (!found_local)
            {
                PlaylistData new_playlist = new PlaylistData();
                new_playlist.listID = listid;
                new_playlist.allLocal = false;
                new_playlist.playlistItems = new List<PlaylistItemData>();
                playlists.Add(new_playlist);
            }
        }
    }

    public static void UpdateMasterPlaylists(JSONObject master_playlists_json)
    {
        // Set before parsing, so it is true even when the response has no "masterplaylists" field.
        playlistsInited = true;

        JSONObject jsonObj = master_playlists_json.GetField("masterplaylists");
        if (jsonObj == null) return;
        foreach (JSONObject master_json in jsonObj.list)
        {
            if (master_json == null) continue;

            int masterid = JSONObject.LookupInt(master_json, "id");
            bool found = false;

            foreach (MasterPlaylistData master_playlist in masterPlaylists)
            {
                // Only the first master with the id is refreshed.
                if (!found && master_playlist.masterID == masterid)
                {
                    master_playlist.playlistIDs.Clear();
                    UpdateMasterPlaylist(master_playlist, master_json);
                    found = true;
                }
            }
            
            if (!found)
            {
                MasterPlaylistData new_master_playlist = new MasterPlaylistData();
                new_master_playlist.masterID = masterid;
                new_master_playlist.playlistIDs = new List<int>();
                UpdateMasterPlaylist(new_master_playlist, master_json);
                masterPlaylists.Add(new_master_playlist);
            }
        }
    }
    
    /* ------------------------------------
    // COLLECTION SETS
    ------------------------------------ */
    public static int GetRandomUnlockedCollectionSetEnvID()
    {
        int cnt = 0;
        
        foreach (CollectionSetData data in collectionSets)
        {
            // Only unlocked sets that have at least one item are candidates.
            if (data.unlocked && data.collectionItems.Count > 0)
            {
                cnt++;
            }
        }
        
        if (cnt > 0)
        {
            int rndPos = UnityEngine.Random.Range(0, cnt);
            int cur_test = 0;
            
            foreach (CollectionSetData data in collectionSets)
            {
                if (data.unlocked && data.collectionItems.Count > 0)
                {
                    if (rndPos == cur_test)
                    {
                        // Uses the set's first item to pick a sphere. Sets with no items are not
                        // counted.
                        CollectionItemData item_data = data.collectionItems[0];
                        if (item_data.idIsVariant)
                        {
                            return GetSphereIDForVariantID(item_data.id);
                        }
                        // An item-type entry is placed by the sphere of its first loaded variant.
                        return GetSphereIDForItemID(item_data.id);
                    }
                    cur_test++;
                }
            }
        }
        
        // Falls back to the current sphere when no unlocked set has items.
        return SphereManager.GetCurrentSphere();
    }
    
    public static void UnlockSet(int set_id)
    {
        // Every set with the id is unlocked; unknown ids change nothing.
        foreach (CollectionSetData data in collectionSets)
        {
            if (data.setID == set_id)
            {
                data.unlocked = true;
            }
        }
    }

    
    public static bool IsItemAVariantForSetIDAndIndex(int set_id, int index)
    {
        foreach (CollectionSetData data in collectionSets)
        {
            // The index is not range-checked; sets whose data is not all local return false.
            if (data.setID == set_id && data.allItemDataLocal)
            {
                CollectionItemData altData = data.collectionItems[index];
                return altData.idIsVariant;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Like IsItemAVariantForSetIDAndIndex, the index is not range-checked and sets not fully local
    /// return -1.
    /// </summary>
    public static int GetVariantIDForSetIDAndIndex(int set_id, int index)
    {
        foreach (CollectionSetData data in collectionSets)
        {
            if (data.setID == set_id && data.allItemDataLocal)
            {
                CollectionItemData altData = data.collectionItems[index];
                
                if (altData.idIsVariant)
                {
                    return altData.id;
                }
                else
                {
                    // An item entry resolves to a random loaded variant of the item, so repeated
                    // calls can give different variants.
                    return GetRandomVariantForItem(altData.id);
                }
            }
        }
        
        return -1;
    }
    
    public static void UpdateMyUnlockedSets(JSONObject json_obj)
    {
        // A missing or JSON null response leaves the sets and the batching mode untouched.
        if (json_obj == null || json_obj.type == JSONObject.Type.NULL)
        {
            return;
        }
        
        // Every set queues its missing variants here, and one batch request is sent per set.
        boot_time_variant_to_load = new List<int>();
        
        JSONObject set_json_list = json_obj.GetField("sets");
        // Expects a "sets" array in the response; it is used without a null check.
        foreach (JSONObject set_element in set_json_list.list)
        {
            if (set_element == null) continue;
            int setID = JSONObject.LookupInt(set_element, "id");
            
            bool setUnlocked = false;
            JSONObject progress_json_list = set_element.GetField("progress");
            if (progress_json_list != null)
            {
                // Only the value 1 unlocks; any other value or a missing progress object leaves
                // the set locked.
                int unlocked = JSONObject.LookupInt(progress_json_list, "unlocked");
                if (unlocked == 1)
                {
                    setUnlocked = true;
                }
            }
            
            bool dbCollectionData = false;
            
            foreach (CollectionSetData data in collectionSets)
            {
                // Known sets only get their unlock state updated and are not processed again.
                if (data.setID == setID) 
                {
                    data.unlocked = setUnlocked;
                    dbCollectionData = true;
                }
            }
            
            if (!dbCollectionData)
            {
                CollectionSetData new_data = new CollectionSetData();
                new_data.setID = setID;
                // The whole response is stored; ProcessCollectionSetVariants picks out this set's
                // element by id.
                new_data.collectionJSON = json_obj;
                new_data.collectionItems = new List<CollectionItemData>();
                new_data.unlocked = setUnlocked;
                
                collectionSets.Add(new_data);
                
                // Processing the new set may call IsItemLocalForVariant, which queues its missing
                // variants in boot_time_variant_to_load.
                ProcessCollectionSetVariants(new_data);
            }
            
            // Sent for every set element, even when nothing was queued for that set.
            NetworkManager.Singleton.GetMultipleVariants(boot_time_variant_to_load, UpdateItemDataWithVariants);
            boot_time_variant_to_load = new List<int>();
        }
        
        // Null ends the batching mode, so later IsItemLocalForVariant calls request each variant
        // on its own.
        boot_time_variant_to_load = null;
    }
    
    public static bool UpdateCollectionSetsWithCollectedItem (int item_id, int variant_id)
    {
        bool found_item = false;
        
        foreach (CollectionSetData set_data in collectionSets)
        {
            foreach (CollectionItemData item_data in set_data.collectionItems)
            {
                // An item entry matches by item id and a variant entry by variant id, so
                // collecting any variant of an item completes that item entry.
                if ((!item_data.idIsVariant && item_data.id == item_id) || 
                    (item_data.idIsVariant && item_data.id == variant_id))
                {
                    found_item = true;
                    item_data.collected = true;
                    
                    if (!set_data.unlocked)
                    {
                        DebugDisplay.AddDebugText("UNLOCKING CURRENT SET ON SERVER");
                        // The set is only unlocked here in memory.
                        set_data.unlocked = true;
                    }
                }
            }
        }
        
        // True when at least one set contains the item or variant.
        return found_item;
    }
    
    /// <summary>
    /// Removes one marked delegate per pass, because the list cannot change while foreach runs over
    /// it.
    /// </summary>
    private static void CleanUpCollectionDelegates() 
    {
        bool fullyCleaned = false;
        CollectionSetDelegateData cleanIndex = null;
        
        while (!fullyCleaned)
        {
            fullyCleaned = true;
            cleanIndex = null;
            
            // Only the first marked delegate is taken in each pass. Example: three marked
            // delegates take four passes, the last finding nothing.
            foreach (CollectionSetDelegateData test in collectionDelegates)
            {
                if (cleanIndex == null && test != null && test._markedForRemove)
                {
                    cleanIndex = test;
                    fullyCleaned = false;
                }
            }
            
            if (cleanIndex != null)
            {   
                collectionDelegates.Remove(cleanIndex);
            }
        }
    }
    
    private static void CallCollectionDelegates(CollectionSetData set_data, CollectionDelegateCalling calling_type)
    {
        foreach (CollectionSetDelegateData test in collectionDelegates)
        {
            if (test == null) continue;
            
            if (test.setID == set_data.setID)
            {
                // An AllItemObjectsLocal call fires every delegate for the set; SetDataLocal
                // delegates fire on any call. Each delegate fires once, then is dropped.
                if (calling_type == CollectionDelegateCalling.AllItemObjectsLocal ||
                    test.callWhen == CollectionDelegateCalling.SetDataLocal ||
                    test.callWhen == calling_type)
                {
                    // Delegates are called while the list is being enumerated.
                    test.func(set_data.setID);
                    test._markedForRemove = true;
                }
            }
        }
        
        // Removal happens after the loop, so a delegate fires at most once before it is dropped.
        CleanUpCollectionDelegates();
    }
    
    /// <summary>
    /// allItemDataLocal is recomputed across the whole set, and delegates fire each time it comes
    /// out true, even if it was already true.
    /// </summary>
    public static void CollectionSetItemVariantsReceived(int item_id)
    {
        foreach (CollectionSetData data in collectionSets) 
        {
            // Sets with no JSON yet or no items are skipped; the item lists are built by
            // ProcessCollectionSetVariants.
            if (data.collectionJSON != null && data.collectionItems.Count > 0)
            {
                data.allItemDataLocal = true;
                foreach (CollectionItemData item_data in data.collectionItems)
                {
                    // Only item-type entries are matched here; variant entries are marked by
                    // CollectionSetSingleAssetReceived.
                    if (!item_data.idIsVariant && item_data.id == item_id)
                    {
                        item_data.dataLocal = true;
                    }
                    if (!item_data.dataLocal)
                    {
                        data.allItemDataLocal = false;
                    }
                }
                
                if (data.allItemDataLocal)
                {
                    CallCollectionDelegates(data, CollectionDelegateCalling.AllItemDataLocal);
                }
            }
        }
    }
    
    public static void CollectionSetSingleAssetReceived(int variant_id)
    {
        foreach (CollectionSetData data in collectionSets) 
        {
            if (data.collectionJSON != null && data.collectionItems.Count > 0)
            {
                data.allItemDataLocal = true;
                foreach (CollectionItemData item_data in data.collectionItems)
                {
                    // Only variant-type entries are matched, through the variant whose bundle URL
                    // was just stored.
                    if (item_data.idIsVariant && item_data.id == variant_id)
                    {
                        item_data.dataLocal = true;
                    }
                    if (!item_data.dataLocal)
                    {
                        data.allItemDataLocal = false;
                    }
                }
                
                if (data.allItemDataLocal)
                {
                    CallCollectionDelegates(data, CollectionDelegateCalling.AllItemDataLocal);
                }
            }
        }
    }
    
    public static void CollectionSetSingleObjectReceived (int item_id, int variant_id)
    {
        foreach (CollectionSetData data in collectionSets) 
        {
            if (data.collectionJSON != null && data.collectionItems.Count > 0)
            {
                // Recomputed across the whole set on each call, like the data flag, so one object
                // arriving can complete the set.
                data.allItemObjectsLocal = true;
                foreach (CollectionItemData item_data in data.collectionItems)
                {
                    // Both kinds of entry match, since AddItemObjectData passes the item id and
                    // the variant id together.
                    if ((!item_data.idIsVariant && item_data.id == item_id) ||
                        (item_data.idIsVariant && item_data.id == variant_id))
                    {
                        item_data.objectLocal = true;
                    }
                    if (!item_data.objectLocal)
                    {   
                        data.allItemObjectsLocal = false;
                    }
                }
                
                if (data.allItemObjectsLocal)
                {
                    CallCollectionDelegates(data, CollectionDelegateCalling.AllItemObjectsLocal);
                }
            }
        }
    }

    private static void ProcessCollectionSetVariants(CollectionSetData set_data)
    {
        // collectionJSON holds the full unlocked-sets response or a single set's JSON, and this
        // set's element is found by id.
        JSONObject jSets = set_data.collectionJSON.GetField("sets");
        
        if (jSets == null) return;
        
        foreach (JSONObject collection_set_element in jSets.list)
        {
            if (collection_set_element == null) continue;
            
            int setID = JSONObject.LookupInt(collection_set_element, "id");
            
            // Elements for other sets in the same response are skipped.
            if (setID != set_data.setID)
            {
                continue;
            }
            
            // COLLECTION SET TYPE
            JSONObject set_metadata_json = collection_set_element.GetField("metadata");
            // A missing type defaults to "system"; an unknown value keeps the previous setType.
            string collection_type = "system";
            if (set_metadata_json != null)
            {
                collection_type = JSONObject.Lookup(set_metadata_json, "collecttype");
                if (collection_type == null) 
                {
                    collection_type = "system";
                }
            }
            
            // An unknown type string matches no branch, so setType keeps its previous value and
            // the content is still processed.
            if (collection_type.Equals("system"))
            {
                set_data.setType = CollectionSetType.System;
            }
            else if (collection_type.Equals("wandering"))
            {
                set_data.setType = CollectionSetType.Wanderer;
            }
            else if (collection_type.Equals("connection"))
            {
                set_data.setType = CollectionSetType.Connection;
            }
            else if (collection_type.Equals("comingsoon"))
            {
                set_data.setType = CollectionSetType.ComingSoon;
                set_data.allItemDataLocal = false;
                set_data.allItemObjectsLocal = false;
                // Coming-soon sets get no items, so they never become local and their delegates
                // never fire.
                break; //DONT PROCESS COMING SOON SO WE CAN STAY IN DEVELOPMENT ONLY
            }
            
            // COLLECTION CONTENT
            JSONObject content_json_list = collection_set_element.GetField("content");
            
            // Both flags start true, and variant entries that are not local clear them below.
            set_data.allItemDataLocal = true;
            set_data.allItemObjectsLocal = true;

            // Throws if the set element has no "content".
            foreach (JSONObject content_element in content_json_list.list)
            {
                if (content_element == null) continue;
                
                string typeStr = JSONObject.Lookup(content_element, "type");
                int itemID = JSONObject.LookupInt(content_element, "typeid");
                
                bool isVariant = false;
                // Any type other than "variant" is treated as an item id.
                if (typeStr.Equals("variant")) isVariant = true;
                
                // CHECK TO SEE IF ITEM ID ALREADY EXISTS
                bool need_to_add = false;
                
                // An id that is already present is skipped, whether it is a variant or an item.
                // This keeps a second processing run from adding duplicates.
                foreach (CollectionItemData item_data in set_data.collectionItems)
                {
                    if (item_data.id == itemID)
                    {
                        need_to_add = true;
                    }
                }
                
                if (need_to_add)
                {
                    DebugDisplay.AddDebugText("collection set getting processed twice.");
                    continue; //SKIP THE REST
                }
                
                CollectionItemData new_item_data = new CollectionItemData();
                new_item_data.id = itemID;
                new_item_data.idIsVariant = isVariant;
                
                // Item-type entries keep dataLocal false until CollectionSetItemVariantsReceived
                // sets it, but they do not clear the set's all-local flags here.
                if (isVariant && IsItemObjectLocalForVariant(new_item_data.id, set_data.needsObjectsLoaded))
                {
                    new_item_data.objectLocal = true;
                    new_item_data.dataLocal = true;
                }
                else if (isVariant && IsItemLocalForVariant(new_item_data.id, set_data.needsObjectsLoaded, false))
                {
                    new_item_data.dataLocal = true;
                    new_item_data.objectLocal = false;
                    set_data.allItemObjectsLocal = false;
                }
                else if (isVariant)
                {
                    new_item_data.dataLocal = false;
                    new_item_data.objectLocal = false;
                    set_data.allItemDataLocal = false;
                    set_data.allItemObjectsLocal = false;
                }
                
                // Collected state is taken from the collected list at processing time;
                // UpdateCollectionSetsWithCollectedItem keeps it current afterwards.
                new_item_data.collected = isVariant ? IsVariantCollected(new_item_data.id) : IsItemCollected(new_item_data.id);
                
                set_data.collectionItems.Add(new_item_data);
            }
            
            // An all-objects-local set fires every delegate registered for it; otherwise only
            // data-level and set-data delegates fire.
            if (set_data.allItemObjectsLocal)
            {
                CallCollectionDelegates(set_data, CollectionDelegateCalling.AllItemObjectsLocal);
            }
            else if (set_data.allItemDataLocal)
            {
                CallCollectionDelegates(set_data, CollectionDelegateCalling.AllItemDataLocal);
            }
            
            break; // ONLY NEED TO PROCESS ONE SET ELEMENT FROM THE ARRAY, THE REST IS GOOD
        }
    }

    public static void UpdateCollectionSet(int collection_set, JSONObject collection_json)
    {
        foreach (CollectionSetData data in collectionSets)
        {
            if (data.setID == collection_set)
            {
                // The set's JSON is replaced and processed again; items already in the set are
                // skipped, so only new content entries are added.
                data.collectionJSON = collection_json;
                ProcessCollectionSetVariants(data);
                // Then fires the delegates waiting for set data, whatever the local state turned
                // out to be.
                CallCollectionDelegates(data, CollectionDelegateCalling.SetDataLocal);
                break;
            }
        }
    }

	/* ------------------------------------
	// SHARED CRITTERS
	------------------------------------ */
	public static int GetCurMaxShareCnt() {
		// Share cap grows with the owned count, from 10% at 5 owned toward 50%. The divisor is
		// (max - min), so t reaches 1 at 100 owned. Example: 100 owned gives t
		// = 1, a share of 0.5, floor(50) + 1 = 51. With 0 owned, t clamps to 0 and the result
		// is 1.
		float ownedCount = ownedItems.Count;
		
		//FIND % BETWEEN MIN COUNT AND MAX COUNT
		float t = (ownedCount - ownedCntForMin) / (ownedCntForMax - ownedCntForMin);
		
		//CLAMP IN THIS VALUE
		t = Mathf.Clamp01(t);
		
		//AVERAGE MIN & MAX BASED ON COUNT'S PLACE BETWEEN 5 (10%) and 100 (50%) :: NEVER GO BELOW 10% OR ABOVE 50%
		float sharePercentage = minSharePercentage + (t * (maxSharePercentage - minSharePercentage));
	
		//LET ONE MORE PER SET-MIN
		return (Mathf.FloorToInt(ownedCount * sharePercentage) + 1);
	}
	
	/// <summary>
	/// Only pets of the local user that are currently flagged as shared are counted.
	/// </summary>
	public static int GetCurShareCnt() {
		int count = 0;
		int curUserID = UserManager.MyUser.userID;
		
		foreach (OwnedItemData data in ownedItems)
		{
			if (data == null) continue;
			
			if (data.userID == curUserID && data.shared) 
			{
				count++;
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Counts only the local user's shared pets against a cap that is computed from every entry in
	/// ownedItems, including other users' pets.
	/// </summary>
	public static bool CanShareCritter() {
		return (GetCurShareCnt() < GetCurMaxShareCnt());
    }

    /* ------------------------------------
    // LIMITED EDITION
    ------------------------------------ */
	
	public static bool IsVariantLimitedEdition(int variant_id)
	{
		foreach (ItemData data in itemData)
        {
			// False for a variant with no ItemData entry.
			if (data.variantID == variant_id)
			{
				return data.isLimitedEdition;
			}
        }
		
		return false;
	}
	
    public static int GetRandomUncollectedLimitedEditionVariantForCurrentSphere() 
    {
		DebugDisplay.AddDebugText("FIND RANDOM UNCOLLECTED LE");
		// A new list is built on each call.
		List<int> limitedEditionVariants = new List<int>();
		
		limitedEditionVariants.Clear();

		int curSphere = SphereManager.GetCurrentSphere();
		SphereData curSphereData = SphereDataManager.GetData(curSphere);
		
		foreach (ItemData data in itemData)
        {
			if (data.isLimitedEdition)
			{
				// Sphere 5's limited editions are also offered in any sphere that is not TrueBlu
				// and not sphere 7.
				if (data.sphereID == curSphere || (data.sphereID == 5 && !curSphereData.isTrueBlu && curSphereData.sphereID != 7))
				{
					// Only uncollected limited editions qualify; the collected version below uses
					// the opposite test.
					if (!IsVariantCollected(data.variantID))
					{
						limitedEditionVariants.Add(data.variantID);
					}
				}
			}
        }

        if (limitedEditionVariants.Count > 0)
        {
			// The count is greater than 0, so the index is always valid.
			return limitedEditionVariants[UnityEngine.Random.Range(0, limitedEditionVariants.Count)];
		}	
		
		return -1;
    }
    
    /// <summary>
    /// Same sphere rule as the uncollected version, keeping only variants already in the collected
    /// list; -1 when none qualify.
    /// </summary>
    public static int GetRandomCollectedLimitedEditionVariantForCurrentSphere() 
    {
		List<int> limitedEditionVariants = new List<int>();
		limitedEditionVariants.Clear();

		int curSphere = SphereManager.GetCurrentSphere();
		SphereData curSphereData = SphereDataManager.GetData(curSphere);
		
		foreach (ItemData data in itemData)
        {
			if (data.isLimitedEdition)
			{
				if (data.sphereID == curSphere || (data.sphereID == 5 && !curSphereData.isTrueBlu && curSphereData.sphereID != 7))
				{
					if (IsVariantCollected(data.variantID))
					{
						limitedEditionVariants.Add(data.variantID);
					}
				}
			}
        }

        if (limitedEditionVariants.Count > 0)
        {
			return limitedEditionVariants[UnityEngine.Random.Range(0, limitedEditionVariants.Count)];
		}	
		
		return -1;
    }
}
