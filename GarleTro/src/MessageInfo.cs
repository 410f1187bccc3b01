/*
 * Parses one message from a JSON object and exposes its fields as properties, most of which other
 * code can overwrite later. The constructor reads id, name, description and type from the top
 * level. It reads the subtype and the click-completion flag from the nested "metadata" object, and
 * any saved progress from a nested "progress" object. Priority, size and position start at zero
 * until InitMessageVisuals in MessageObjectBase fills them from the same metadata. Progress is
 * then advanced or replaced through the methods at the end, which also rebuild the progress
 * metadata as a one-field JSON object.
 */
using UnityEngine;
using System.Collections;

public class MessageInfo {

    private int id;
    private string missionType;
    private string missionSubType;
    private string title;
    private string description;
    /// <summary>
    /// Raw "metadata" object of the message; it stays null when the constructor returns early.
    /// </summary>
    private JSONObject metadata = null;
    private MessageStatus status;
    
    // Track if message callback is valid
    private MessageManager.MessageCallbackFunc messageCallback = null;

    // Can player complete this message with a click?
    private bool canComplete = false;

    // Additional message info - used for specialty messages
    private JSONObject additionalJSONData = null;
    private System.Collections.Hashtable additionalHashtableData = null;
    private string additionalStringData = null;
    private int additionalIntData = 0;
    
    // Visual Info
    private MessagePriorityLevel priority;
    private float width, height;
    private float xPos, yPos;

    // Message Progress
    private int progress;
    private JSONObject progressMetadata;    // JSON intended for holding some sort of data related to the current progress;

    /// <summary>
    /// If obj is null every field keeps its default (id 0, strings null, progress 0), so the caller
    /// gets an empty message instead of a failure here.
    /// </summary>
    public MessageInfo(JSONObject obj)
    {
        // Sometimes JSON arrays can bring back blank messages
        if (obj == null)
        {
            DebugDisplay.AddDebugText("MESSAGE JSON OBJ IS NULL");
            return;
        }


        id = JSONObject.LookupInt(obj, "id");
        title = JSONObject.Lookup(obj, "name");
        description = JSONObject.Lookup(obj, "description");
        missionType = JSONObject.Lookup(obj, "type");
        metadata = obj.GetField("metadata");
        missionSubType = JSONObject.Lookup(metadata, "subtype");
        // The subtype is normalized to an empty string, so MissionSubType is never null once a
        // JSON object has been parsed.
        if(missionSubType == null)
        {
            missionSubType = string.Empty;
        }
        canComplete = JSONObject.LookupBool(metadata, "complete");


        // Check for previous progress
        JSONObject progressJSON = obj.GetField("progress");
        // Without a "progress" object the message is treated as new and starts from zero.
        if (progressJSON != null)
        {
            progress = JSONObject.LookupInt(progressJSON, "progress");
            progressMetadata = progressJSON.GetField("metadata");
            // Progress metadata that is present but is not a JSON object, such as a string or an
            // array, is dropped, so ProgressMetadata ends up either null or an object.
            if (progressMetadata != null && progressMetadata.type != JSONObject.Type.OBJECT)
            {
                progressMetadata = null;
            }
        }
        else
        {
            progress = 0;
            progressMetadata = null;
        }
    }


    // Variables are all contained here for easy retrieval
    public int ID { get { return id; } }
    public string MissionType { get { return missionType; } }
    public string MissionSubType { get { return missionSubType; } }
    public string Title { get { return title; } }
    public string Description { get { return description; } set { description = value; } }
    public JSONObject Metadata { get { return metadata; } }
    public MessageStatus Status { get { return status; } set { status = value; } }


    public MessageManager.MessageCallbackFunc MessageCallback { get { return messageCallback; } set { messageCallback = value; } }

    public bool CanComplete { get { return canComplete; } }

    // Additional message parameters dealing with the callback message function, if needed
    public JSONObject AdditionalJSONData { get { return additionalJSONData; } set { additionalJSONData = value; } }
    public System.Collections.Hashtable AdditionalHashtableData { get { return additionalHashtableData; } set { additionalHashtableData = value; } }
    public string AdditionalStringData { get { return additionalStringData; } set { additionalStringData = value; } }
    public int AdditionalIntData { get { return additionalIntData; } set { additionalIntData = value; } }

    // Message Display Settings
    public MessagePriorityLevel Priority { get { return priority; } set { priority = value; } }
    public float Width { get { return width; } set { width = value; } }
    public float Height { get { return height; } set { height = value; } }
    public float XPos { get { return xPos; } set { xPos = value; } }
    public float YPos { get { return yPos; } set { yPos = value; } }
    
    // Progress
    public int Progress { get { return progress; } }
    public JSONObject ProgressMetadata { get { return progressMetadata; } set { progressMetadata = value; } }


    public void IncrementProgress()
    {
        progress++;
    }

    // Sets progress to the given value
    public void SetProgress(int newProgressVal)
    {
        progress = newProgressVal;
    }

    public void SetProgressMetaData(int setLink)
    {
        // Replaces any existing progress metadata; the int is written as a quoted string, so 7
        // gives {"setselectedid":"7"}.
        progressMetadata = new JSONObject("{\"setselectedid\":\"" + setLink + "\"}");
    }

    public void SetTrackerMetaData(int val)
    {
        // Same pattern with the key "trackingval": 42 gives {"trackingval":"42"}, which replaces
        // whatever metadata was stored before.
        progressMetadata = new JSONObject("{\"trackingval\":\"" + val + "\"}");
    }
}
