/*
 * Runs a queue of on-screen event notices as a per-frame state machine driven by
 * UpdateStreamState. The notice being shown fades up, stays fully visible until its life counter
 * reaches its maximum, fades down, and is removed before the next one starts. All state is static
 * and shared, so InitOnAwake must run before any other call, and the Create methods only enqueue
 * once the stream has started. Cinematics work in two steps: the queue is first drained and
 * blocked, then restarted with a cinematic notice whose life does not advance until
 * StopCinematicEvent ends it. Drawing and clicking go through currentEventStreamObject, which is
 * set only while IsEventStreamObjectReady returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventStreamManager
{
    /// <summary>
    /// Pending notices in arrival order; StartEvent shows index 0 next unless a StartCinematic
    /// entry is present, which it picks first.
    /// </summary>
    public static List<EventStreamObjectBase> activeEventStreamArray;
    /// <summary>
    /// The notice being faded or shown; null between notices and after InitOnAwake.
    /// </summary>
    public static EventStreamObjectBase currentEventStreamObject;
    public static bool isCurrentEventStreamObjectReady;
    public static bool isEventStreamStarted;
    public static bool blockEventStream;
    public static bool blockEventStreamWhenAble;
    public static bool forceKillCurrentEvent;
    public static bool isCinematic;
    public static bool stopCinematic;
    public static bool startCinematic;
    public static List<string> cinematicContentArray;
    public static bool isNewVariantEventOpen;
    /// <summary>
    /// UpdateStreamState checks the phase flags in the order fading down, fading up, faded in,
    /// faded out, and the first one set decides that frame's work.
    /// </summary>
    public static bool eventIsFadingDown;
    public static bool eventIsFadingUp;
    public static bool eventIsFadedOut;
    public static bool eventIsFadedIn;
    public static float eventNormalAlpha;
    public static float eventFadeTo;
    public static float eventFadeRate;
    public static float eventFadeValue;  //the event's changing value as it fades, not used to draw
    public static float eventCurrentAlpha; //this is the current alpha used to draw the event, moves in synch with eventFadeValue
	
	// Init
	public static void InitOnAwake()
	{
        DebugDisplay.AddDebugText("EVENT STREAM AWAKE");
        activeEventStreamArray = new List<EventStreamObjectBase>();
        currentEventStreamObject = null;
        isCurrentEventStreamObjectReady = false;
        eventIsFadedOut = false; //set so we fade in
        eventIsFadingDown = false;
        eventIsFadingUp = false;
        eventIsFadedIn = false;
        eventNormalAlpha = 1.0f; //set to max alpha value, number from 0 to 1 representing how dark we are allowed to fade the event
        eventFadeTo = 0; //0 indicates 100% fade out
        eventFadeRate = 0.8f; //the speed at which the event should fade 
        eventFadeValue = 0; //current alpha position
        eventCurrentAlpha = 0.0f;
        isEventStreamStarted = false;
        blockEventStream = false;
        blockEventStreamWhenAble = false;
        isCinematic = false;
        stopCinematic = false;
        startCinematic = false;
        // Starts open so the first new-variant notice is accepted.
        isNewVariantEventOpen = true;
        forceKillCurrentEvent = false;
        cinematicContentArray = new List<string>();
	
    }

    /// <summary>
    /// Call once per frame. Until the stream has started, it either stays blocked, where only a
    /// pending cinematic can reopen it, or waits on StartEventStreamWhenReady; once running, each
    /// call advances the current notice by one phase step.
    /// </summary>
    public static void UpdateStreamState()
    {        
        if(!isEventStreamStarted) //not started yet, try to start it
        {
            if(blockEventStream)
            {
                if(startCinematic)
                {
                    // The cinematic starts only after the stream has been drained and blocked, so
                    // ordinary notices queued earlier never appear with it; this call then
                    // returns, and the cinematic notice begins on the next update.
                    ReallyStartCinematicEvent();
                }
                return; //event stream is blocked so keep it cleared
            }
            if(!StartEventStreamWhenReady())
            {
                return;
            }
        }

        if(activeEventStreamArray.Count > 0) //something is in the stream...
        {
            if(currentEventStreamObject == null) //if for some reason the current event object is null, start the next one
            {
                // StartEvent sets eventIsFadingUp, so the same call goes on into the fade-up
                // branch below.
                StartEvent();
            }
            if(eventIsFadingDown) //fading down
            {
                FadeCurrentEventObjectOut();
            }
            else if(eventIsFadingUp) //fading up
            {
                FadeCurrentEventObjectIn();
            }
            else if(eventIsFadedIn) //updating
            {
                UpdateEventLife();
            }
            else if(eventIsFadedOut) //stream is clear
            {
                RemoveEvent();
            }
        }
        else if(blockEventStreamWhenAble && !blockEventStream)
        {
            // With nothing left to drain, a pending block takes effect at once and stops the
            // stream until it is unblocked.
            DebugDisplay.AddDebugText("BLOCK EVENT STREAM WHEN EVENT STREAM IS EMPTY");
            blockEventStream = true;
            isEventStreamStarted = false;
        }
    }
       
    /// <summary>
    /// The stream starts once SimInstance.Instance.realTimeRunningSimInSphere exceeds 5 and
    /// GUIGraffitiManager is not holding the camera for the initial dive. It then stays started
    /// until a block resets isEventStreamStarted, so the result is true whenever the stream is
    /// already running.
    /// </summary>
    public static bool StartEventStreamWhenReady()
    {
        if(SimInstance.Instance.realTimeRunningSimInSphere > 5.0f && !GUIGraffitiManager.HoldGraffitiCamForInitialDiveIn())
        {
            isEventStreamStarted = true;
        }
        return isEventStreamStarted;
    }

    /// <summary>
    /// Queues the cinematic text and asks the stream to drain. The cinematic itself starts later,
    /// in UpdateStreamState, once the block has taken effect; each ReallyStartCinematicEvent
    /// consumes only one queued entry.
    /// </summary>
    public static void StartCinematicEvent(string cinematic_text)
    {
        DebugDisplay.AddDebugText("START CINEMATIC EVENT - START CINEMATIC");
        startCinematic = true;
        cinematicContentArray.Add(cinematic_text);
        BlockAndClearEventStream();
    }

    /// <summary>
    /// Needs at least one entry in cinematicContentArray. It unblocks and restarts the stream so
    /// that CreateEventStreamObjectCinematic, which requires isEventStreamStarted, can enqueue,
    /// while isCinematic makes the ordinary Create methods reject new notices.
    /// </summary>
    public static void ReallyStartCinematicEvent()
    {
        DebugDisplay.AddDebugText("REALLY EVENT STREAM - START CINEMATIC");
        UnblockEventStream();
        isCinematic = true; //starts the sim
        startCinematic = false;
        StartEventStreamWhenReady();
        string first_content = cinematicContentArray[0];
        CreateEventStreamObjectCinematic(first_content);
        cinematicContentArray.RemoveAt(0);
        GUIGraffitiManager.ExternalFadeEntireGUIOut();
    }

    /// <summary>
    /// Only raises a flag. UpdateEventLife then ends the cinematic notice's life, and RemoveEvent
    /// leaves cinematic mode, empties the queue and fades the GUI back in.
    /// </summary>
    public static void StopCinematicEvent()
    {
        stopCinematic = true;
    }

    /// <summary>
    /// The block is deferred: UpdateEventLife cuts the current notice short, and the stream is
    /// blocked and emptied when that notice is removed or, if the queue is already empty, on the
    /// next update.
    /// </summary>
    public static void BlockAndClearEventStream()
    {
        blockEventStreamWhenAble = true;
    }
    
    public static void UnblockEventStream()
    {
        blockEventStream = false;
        blockEventStreamWhenAble = false;
    }

    /// <summary>
    /// Requires currentEventStreamObject to be set, which IsEventStreamObjectReady reports.
    /// </summary>
    public static void DrawEventStreamObject()
    {
        currentEventStreamObject.DrawEventStreamObject();
    }

    /// <summary>
    /// Enqueues a StartCinematic notice and flags the current notice to end early, so StartEvent
    /// then picks the new notice ahead of older entries. Before the stream starts or during a
    /// cinematic it is rejected, with debug output only.
    /// </summary>
    public static void CreateEventStreamObjectStartCinematicNewVariant(EventStreamObjectBase.GlobalMigrationStart func)
    {
        if(isEventStreamStarted && !isCinematic)
        {
            DebugDisplay.AddDebugText("EVENTSTREAMMANAGER - CreateEventStreamObjectStartCinematicNewVariant");
            EventStreamObjectBase new_event = new ESOStartCinematic();
            new_event.CreateEventStreamObjectStartCinematicNewVariant(func);
            DebugDisplay.AddDebugText("EVENTSTREAMMANAGER - CreateEventStreamObjectStartCinematicNewVariant - ADD TO EVENT ARRAY");
            activeEventStreamArray.Add(new_event);
            forceKillCurrentEvent = true; 
        }
        else
        {
            DebugDisplay.AddDebugText("EVENTSTREAMMANAGER - CreateEventStreamObjectStartCinematicNewVariant - FAILED");
            DebugDisplay.AddDebugText("EVENTSTREAMMANAGER - isCinematic = " + isCinematic);
            DebugDisplay.AddDebugText("EVENTSTREAMMANAGER - isEventStreamStarted = " + isEventStreamStarted);
        }
        
    }

    public static void CreateEventStreamObjectRoaming(string fish_data, int owned_ID, int variant_ID)
    {
        if(isEventStreamStarted && !isCinematic)
        {
            EventStreamObjectBase new_event = new ESOFishRoaming();
            new_event.CreateEventStreamObjectRoaming(fish_data, owned_ID, variant_ID);
            activeEventStreamArray.Add(new_event);
        }
    }

    public static void CreateEventStreamObjectGlobalObjectiveCompletion(string global_objective_title)
    {
         if(isEventStreamStarted && !isCinematic)
         {
             EventStreamObjectBase new_event = new ESOGlobalObjective();
             new_event.CreateEventStreamObjectGlobalObjectiveCompletion(global_objective_title);
             activeEventStreamArray.Add(new_event);
         }
    }

    public static void CreateEventStreamObjectCinematic(string cinematic_event)
    {
        if(isEventStreamStarted)
        {
            EventStreamObjectBase new_event = new ESOCinematic();
            new_event.CreateEventStreamObjectCinematic(cinematic_event);
            activeEventStreamArray.Add(new_event);
        }
    }

    /// <summary>
    /// Unlike the other Create methods, this one does not check isCinematic. After one notice is
    /// accepted the gate closes until isNewVariantEventOpen is set true again; a delay of 13 is
    /// passed to NetworkManager for that.
    /// </summary>
    public static void CreateEventStreamObjectNewVariant(string message, string the_cookie, int variant_ID)
    {
        if(isEventStreamStarted && isNewVariantEventOpen)
        {
            DebugDisplay.AddDebugText("EVENTSTREAMMANAGER - CreateEventStreamObjectNewVariant");
            EventStreamObjectBase new_event = new ESONewVariant();
            new_event.CreateEventStreamObjectNewVariant(message, the_cookie, variant_ID);
            DebugDisplay.AddDebugText("EVENTSTREAMMANAGER - CreateEventStreamObjectNewVariant - ADD TO EVENT ARRAY");
            activeEventStreamArray.Add(new_event);
            isNewVariantEventOpen = false;
            NetworkManager.Singleton.ReopenNewVariantEventsAfterDelay(13f);
        }
    }

    /// <summary>
    /// Assumes the queue is not empty and that eventIsFadingUp is false on entry. That flag is how
    /// the loop marks that it found a StartCinematic entry; otherwise the head of the queue is
    /// taken.
    /// </summary>
    public static void StartEvent()
    {
        foreach(EventStreamObjectBase stream_event in activeEventStreamArray)
        {
            if(stream_event.eventType == EventStreamType.StartCinematic)
            {
                currentEventStreamObject = stream_event;
                isCurrentEventStreamObjectReady = true;
                eventIsFadingUp = true;
                break;
            }
        }
        if(!eventIsFadingUp)
        {
            currentEventStreamObject = activeEventStreamArray[0];
            isCurrentEventStreamObjectReady = true;
            eventIsFadingUp = true;
        }
    }

    /// <summary>
    /// Runs each frame while a notice is fully shown. Outside cinematics its life grows by 0.45 per
    /// second, so a notice with eventLifeMax 4.5 stays fully visible for 10 seconds; during a
    /// cinematic it ends only when forced.
    /// </summary>
    public static void UpdateEventLife()
    {
       if(!isCinematic)
       {
            currentEventStreamObject.eventLifeCurrent += 0.45f * Time.deltaTime; 
       }
       
       // A StartCinematic notice is not cut short by this flag. The flag is cleared either way, so
       // it affects at most one notice.
       if(forceKillCurrentEvent)
       {
            if(currentEventStreamObject.eventType != EventStreamType.StartCinematic)
            {
               DebugDisplay.AddDebugText("FORCE KILL CURRENT EVENT FOR GLOBAL OBJECTIVE!");
               currentEventStreamObject.eventLifeCurrent = currentEventStreamObject.eventLifeMax; 
            } 
            forceKillCurrentEvent = false;
       }

       // These flags are not cleared here; they stay set until RemoveEvent or UpdateStreamState
       // acts on them.
       if(blockEventStreamWhenAble || stopCinematic)
       {
           DebugDisplay.AddDebugText("FORCE END OF LIFE! blockeventstreamwhenable = " + blockEventStreamWhenAble + " and stopCinematic = " + stopCinematic);
           currentEventStreamObject.eventLifeCurrent = currentEventStreamObject.eventLifeMax;
       }

       if(currentEventStreamObject.eventLifeCurrent >= currentEventStreamObject.eventLifeMax)
       {
          eventIsFadedIn = false; 
          eventIsFadingDown = true; //start fading down
       }
    }

    public static void ClickEvent()
    {
       currentEventStreamObject.OnClick(); 
    }

    /// <summary>
    /// Runs after fade-out. It removes the current notice by reference, even when that notice was
    /// not at index 0.
    /// </summary>
    public static void RemoveEvent()
    {
        activeEventStreamArray.Remove(currentEventStreamObject);
        currentEventStreamObject = null;
        eventIsFadedOut = false;
        isCurrentEventStreamObjectReady = false;
        // Drains every remaining notice and blocks the stream, which UpdateStreamState keeps
        // blocked until a cinematic or UnblockEventStream reopens it.
        if(blockEventStreamWhenAble) //call to clear out all events
        {
            DebugDisplay.AddDebugText("BLOCK EVENT STREAM - FORCE CLEAR EVENT STREAM");
            blockEventStream = true;
            isEventStreamStarted = false;
            activeEventStreamArray.Clear();
            activeEventStreamArray.TrimExcess();
        }
        if(stopCinematic)
        {
            DebugDisplay.AddDebugText("REMOVE EVENT - STOP CINEMATIC");
            isCinematic = false;
            stopCinematic = false;
            activeEventStreamArray.Clear();
            activeEventStreamArray.TrimExcess();
            GUIGraffitiManager.ExternalFadeEntireGUIIn();
        }
    }
    
    public static bool IsEventStreamObjectReady()
    {
        return isCurrentEventStreamObjectReady;
    }

    public static int GetEventStreamArrayCount()
    {
        return activeEventStreamArray.Count;
    }

    public static float GetEventStreamObjectAlpha()
    {
        return eventCurrentAlpha;
    }

    /// <summary>
    /// The drawn alpha is taken before the step, so it trails eventFadeValue by one frame. At a
    /// rate of 0.8, a fade from 1 to 0 takes about 1.25 seconds, and eventFadeValue is left at 0
    /// for the next fade-in.
    /// </summary>
    public static void FadeCurrentEventObjectOut()
    {
        eventCurrentAlpha = eventFadeValue;
        eventFadeValue -= eventFadeRate * Time.deltaTime;
        if(eventFadeValue < eventFadeTo)
        {
            eventFadeValue = eventFadeTo;
            eventIsFadingDown = false;
            eventIsFadedOut = true;
        }
    }

    /// <summary>
    /// Mirrors the fade-out. On the final frame it clamps the fade value to eventNormalAlpha and
    /// snaps the drawn alpha to the same value.
    /// </summary>
    public static void FadeCurrentEventObjectIn()
    {
        eventCurrentAlpha = eventFadeValue;
        eventFadeValue += eventFadeRate * Time.deltaTime;
        if(eventFadeValue >= eventNormalAlpha)
        {
            eventFadeValue = eventNormalAlpha;
            eventCurrentAlpha = eventNormalAlpha;
            eventIsFadingUp = false;
            eventIsFadedIn = true;
        }
    }
}
