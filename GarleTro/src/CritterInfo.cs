using System;
using UnityEngine;

/// <summary>
/// The critter info.
/// </summary>
[Serializable]
public class CritterInfo
{
	//All objects needed for a critter to exist. Basically a large data wrap.

	/// <summary>
	/// The master gameobject instance.
	/// </summary>
	public GameObject critterObject;

	/// <summary>
	/// The critters transform.
	/// </summary>
	public Transform critterTransform;

	/// <summary>
	/// The critters collider.
	/// </summary>
	public Collider critterCollider;

	/// <summary>
	/// The critters LOD data.
	/// </summary>
	public LODModelData critterLODData;

	/// <summary>
	/// Reference to the critters animation.
	/// </summary>
	public Animation critterAnimation;

	/// <summary>
	/// The go to script for all critter animations. Replaces all overriden Animation.Play()s.
	/// </summary>
	public CritterAnimationBase animBase;

	/// <summary>
	/// The critters bend data, if they have any.
	/// </summary>
	public FishBendControllerData critterBendData;

	/// <summary>
	/// The critters swim idle data, shared by all species, it's the default behavior.
	/// </summary>
	public SwimIdleData swimIdleData;

    /// <summary>
    /// The critters swim idle bite data, bites have been moved to a different data script.
    /// </summary>
    public SwimIdleBiteData swimIdleBiteData;

    /// <summary>
    /// The critters swim disperse data.
    /// </summary>
    public SwimDisperseData swimDisperseData;

    /// <summary>
    /// The critters swim chase data, shared by most species.
    /// </summary>
    public SwimChaseData swimChaseData;

    /// <summary>
    /// The critters swim school follow data.
    /// </summary>
    public SwimSchoolFollowData swimSchoolFollowData;

    /// <summary>
    /// The critters swim targeted data.
    /// </summary>
    public SwimTargetedData swimTargetedData;

    /// <summary>
    /// The critters swim to point data.
    /// </summary>
    public SwimToPointData swimToPointData;

    /// <summary>
    /// The critters swim freefall data.
    /// </summary>
    public SwimFreefallData swimFreefallData;

    /// <summary>
    /// The critters swim strafing data.
    /// </summary>
    public SwimStrafingData swimStrafingData;

    /// <summary>
    /// The critters swim parking data.
    /// </summary>
    public SwimParkingData swimParkingData;

    /// <summary>
    /// The critters swim free data.
    /// </summary>
    public SwimFreeData swimFreeData;

    /// <summary>
    /// The critters general species data.
    /// </summary>
    public GeneralSpeciesData generalSpeciesData;

    /// <summary>
    /// The critters general motion data.
    /// </summary>
    public GeneralMotionData generalMotionData;

    /// <summary>
    /// The critters awareness collision reference.
    /// </summary>
    public AwarenessCollision awarenessCollision;

	/// <summary>
	/// The critters steering reference.
	/// </summary>
	public SteeringBase critterSteering;

	/// <summary>
	/// The critter box collider reference.
	/// </summary>
	public BoxCollider critterBoxCollider;

	/// <summary>
   /// The critters waldo data.
   /// </summary>
   public WaldoData waldoData;

   /// <summary>
    /// The critters item data. What item inventory they came from.
    /// </summary>
    public PelranoItemData critterItemData;

	/// <summary>
	/// The critter base item data from the item inventory.
	/// </summary>
	public ItemData itemData;

   /// <summary>
    /// The critter fish name object.
    /// </summary>
	public OwnedFishNameObject fishNameObject;

   /// <summary>
    /// The item DBID.
    /// </summary>
   public int dbItemID;

   /// <summary>
    /// The item Variant ID.
    /// </summary>
   public int dbVariantID;
   
   /// <summary>
    /// The owned item ID.
    /// </summary>
   public int dbOwnedID;

   /// <summary>
    /// Convenience int for other parts of the code to know what master index to use.
    /// </summary>
   public int masterIndex;

   /// <summary>
    /// Setting to true will delete the critter before the next update.
    /// </summary>
   public bool preMarkedForRemove;

   /// <summary>
    /// Setting to true will run certain calls on the next update for removal.
    /// </summary>
   public bool markedForRemove;

   /// <summary>
    /// Does this critter have its name shown.
    /// </summary>
   public bool hasName;

   /// <summary>
    /// Convenience flag to tell if the critter was clicked on by the player.
    /// </summary>
   public bool clickedOn;

   /// <summary>
    /// Is this a migrating critter.
    /// </summary>
   public bool migrator;

   /// <summary>
    /// How long does this critter live after added.
    /// </summary>
   public float lifetime;

   /// <summary>
    /// During a spawn danger state, this tells you where they want to go.
    /// </summary>
   public int roamDest;
}
