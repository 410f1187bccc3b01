/*
 * Spawns a reward collectible from a prefab when enough fish scatter from a predator in a short
 * time, and lets other code spawn or remove collectibles directly. Scattering fish call the static
 * dispersalEventIncrease, which counts them and keeps the latest predator transform. Update starts
 * a half-second coroutine that checks the count, spawns a type 2 collectible at that transform and
 * clears the count. CreateEventCollectible requires more than ten seconds between spawns, and
 * dispersalEventOccurred pauses the checks until RemoveEventCollectible reports a type 2 pickup.
 */
using UnityEngine;
using System.Collections;

public class EventManager : MonoBehaviour
{
    private enum EventCollectibles
    {
        EVENT1,
        EVENT2,
        EVENT3,
        EVENT4,
        EVENT5,
        EVENT6,
        
        
        eventCount
    }

    //do not throw away
    public GameObject collectionPrefabRef;
    /// <summary>
    /// Static, so the count and the transform are shared by every EventManager and can be fed by
    /// callers that hold no reference to one.
    /// </summary>
    private static int dispersalEventCount = 0;
    private static Transform predatorDispersalEventTransform; //a copy of the transform of the predator
    private bool dispersalEventOccurred = false;
    private bool isDispersalCheckLoopRunning = false;
    /// <summary>
    /// Starts at 0, so no collectible can be created before Time.time passes 10.
    /// </summary>
    private float timeOfLastEventCreation = 0.0f;//time of the last random event creation.

    void Start()
    {
        dispersalEventCount = 0;
        dispersalEventOccurred = false;
        isDispersalCheckLoopRunning = false;
    }
    //Event for calling, takes the position, rotation and event type of the collectible created. 
    public void CreateEventCollectible(Vector3 position, Quaternion rotation, int eventCollType)
    {
        PelranoLog.Ben("TIME ELAPSED SINCE LAST EVENT CREATION: " + (Time.time - timeOfLastEventCreation));

        // Cooldown gate: with the last spawn at 12.0, a call at 20.0 gives 8.0 and is refused,
        // while a call at 22.5 gives 10.5 and spawns.
        if ((Time.time - timeOfLastEventCreation) > 10.0f)
        {
            timeOfLastEventCreation = Time.time; //resets the time of last creation.

            GameObject Ins = Instantiate(collectionPrefabRef, position, rotation) as GameObject;
            CollectibleRewardData objRef = Ins.GetComponent<CollectibleRewardData>();
            // Set for every created collectible whatever its type, and only a collected type 2
            // clears it, so Update skips dispersal checks until then.
            dispersalEventOccurred = true;
            //can change settings based on event type.
            switch (eventCollType)
            {
                case 1:
                    PelranoLog.Ben("EVENT COLLECTIBLE CREATED OF CASE 1");
                    objRef.SetupCollectible(eventCollType, 1, 1, 5);
                    break;
                case 2:
                    PelranoLog.Ben("EVENT COLLECTIBLE CREATED OF CASE 2");
                    objRef.SetupCollectible(eventCollType, 2, 3, 5);
                    break;
                case 3:
                    PelranoLog.Ben("EVENT COLLECTIBLE CREATED OF CASE 3");
                    objRef.SetupCollectible(eventCollType, 1, 2, 10);
                    break;
                // Other types still get an instantiated prefab and use up the cooldown, but
                // SetupCollectible is not called for them.
                default:
                    break;
            }
        }
        else
        {
            PelranoLog.Ben("NOT ENOUGH TIME INVETWEEN EVENT CREATION!!");
        }
    }

    public void RemoveEventCollectible(int eventType, Collider collected)
    {
        //can change settings based on event type that was collected.

        //only one of dispersal event is allowed at a time...
        //so lets bool it here so that prey can see if any collectible dispersal events still exists.
        if(eventType == 2)
        {
             PelranoLog.Ben("DISPERSAL EVENT COLLECTED");
             dispersalEventOccurred = false;
        }
        //disable this first before destroying.
        collected.gameObject.active = false;
        Destroy(collected.gameObject);
    }

    public int GetCollectibleCount()
    {
        // eventCount comes after EVENT1 to EVENT6, so this returns 6.
        return (int) EventCollectibles.eventCount;
    }
    //Update is called once per frame
    void Update()
    {
        if (!dispersalEventOccurred)
        {
            CheckForDispersalEvent();
        }
    }

    //Dispersal Event Stuff
    public static void dispersalEventIncrease(Transform myTransform)
    {
        dispersalEventCount++;
        predatorDispersalEventTransform = myTransform;
    }
    //A timer to check for a dispersal event in a given amount of time,
    //and spawns a globe for boosts...
    private void CheckForDispersalEvent()
    {
        // The running flag keeps a single timer coroutine going, even though Update calls this
        // every frame.
        if (dispersalEventCount > 0 && !isDispersalCheckLoopRunning)
        {
            StartCoroutine(StartDispersalEventTimer());
        }
    }

    IEnumerator StartDispersalEventTimer()
    {
        isDispersalCheckLoopRunning = true;

        yield return new WaitForSeconds(0.5f);

        //number of fish to trigger a dispersal event.
        if (dispersalEventCount > 35)
        {
            PelranoLog.Ben("Dispersal Event Happened! " + dispersalEventCount + " fish dispersed");
            
            //create the collectible here... (position, rotation, event type are needed)
            CreateEventCollectible(predatorDispersalEventTransform.position, predatorDispersalEventTransform.rotation, 2);
        }

        //after check is done...
        dispersalEventCount = 0;
        isDispersalCheckLoopRunning = false;

    }
}
