/*
 * Shows a clickable feed notice about a roaming fish and points the camera at that fish when it is
 * clicked. The creation method stores the text, the icon and a life of 3, then the two ids. The
 * drawn button hands the click to EventStreamManager.ClickEvent, and OnClick then picks the camera
 * target from the ids.
 */
using UnityEngine;

public class ESOFishRoaming : EventStreamObjectBase
{
    /// <summary>
    /// A value of -1 means there is no owned fish, and OnClick then falls back to variantID.
    /// </summary>
    private int ownedID     = -1;
    private int variantID   = -1;
    
    public ESOFishRoaming() : base()
    {
        eventType   = EventStreamType.Roaming;
    }
    
	public override void CreateEventStreamObjectRoaming(string fish_data, int owned_ID, int variant_ID)
	{
		DebugDisplay.AddDebugText("ESOFishRoaming - CreateEventStreamObjectRoaming");

        eventDescription    = fish_data;
        eventIconPath       = "event-icon-fish.png";
        eventLifeMax        = 3f;
        
        CreateTextureObject();

        ownedID             = owned_ID;
        variantID           = variant_ID;
	} //end CreateEventStreamObjectRoaming
    
    public override void Start()
    {
    } //end Start
    
    public override void Update()
    {
    } //end Update
    
    public override void OnClick()
    {
        DebugDisplay.AddDebugText("CLICKED ON A FISH ROAMING EVENT STREAM - AHHHHHHHHHHH");
        
        // The owned id wins over the variant id, and if neither was set both stay -1 and the
        // variant branch runs with -1.
        if (ownedID != -1)
        {
            CameraManager.AutoSwitchToFollowOwnedVariant(ownedID, false);
            GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTarget();
        } 
        else 
        {
            CameraManager.AutoSwitchToFollowVariant(variantID);
            GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTarget();
        }
        
    } //end OnClick
    
    public override void DrawEventStreamObject()
    {
        // The empty button spans the whole notice and is drawn first, so the icon and text sit
        // over it. A click goes through the manager rather than straight to OnClick.
        if (GUI.Button(new Rect(0, -10, 455, 70)                                , new GUIContent(string.Empty, "NO HOVER") , "eventStreamButton"))
        {
            EventStreamManager.ClickEvent();
        }
        
        
        GUI.Label(new Rect(0, 10, eventIconWidth, eventIconHeight)              , new GUIContent(eventIconTexture));
        GUI.Label(new Rect((eventIconWidth + 5), 10
                          , descriptionAreaWidth, descriptionAreaHeight)        , eventDescription, "Text-Event");
        GUI.Label(new Rect((eventIconWidth+ 4), 9
                          , descriptionAreaWidth, descriptionAreaHeight)        , eventDescription, "Text-Event-Wht");
    } //end DrawEventStreamObject
}
