/*
 * Shows a clickable notice for a newly sighted variant, and when it is clicked the camera follows
 * that variant and the info panel is refreshed. The click arrives through
 * EventStreamManager.ClickEvent from the full-size button. OnClick may also record the user's
 * first shared sighting.
 */
using UnityEngine;

public class ESONewVariant : EventStreamObjectBase
{
    /// <summary>
    /// Set only by the creation method, so until that runs OnClick would follow -1.
    /// </summary>
    private int variantID   = -1;
    
    public ESONewVariant() : base()
    {
        eventType   = EventStreamType.NewVariant;
    }
    
	public override void CreateEventStreamObjectNewVariant(string event_message, string the_cookie, int variant_ID)
	{
		DebugDisplay.AddDebugText("ESOFishRoaming - CreateEventStreamNewVariant");

        eventDescription    = event_message;
        eventIconPath       = "event-icon-fish.png";
        // A life of 4 sits between the roaming notice's 3 and the objective notices' 5.
        eventLifeMax        = 4f;
        
        CreateTextureObject();

        variantID           = variant_ID;
	} //end CreateEventStreamObjectNewVariant
    
    public override void Start()
    {
    } //end Start
    
    public override void Update()
    {
    } //end Update
    
    public override void OnClick()
    {
        DebugDisplay.AddDebugText("CLICKED ON A NEW VARIANT ROAMING EVENT STREAM - AHHHHHHHHHHH");
        
        CameraManager.AutoSwitchToFollowVariant(variantID);
        GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTarget();
        
        // The has-shared check means UserSharedFirstSighting is called only while that check
        // reports false, and only for users whose account-link flag is set.
        if (UserManager.MyUser.FacebookConnected && !GUIGraffitiManager.HasUserSharedFirstSighting())
        {
            GUIGraffitiManager.UserSharedFirstSighting();
        }
    } //end OnClick
    
    public override void DrawEventStreamObject()
    {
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
