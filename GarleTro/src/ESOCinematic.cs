/*
 * Shows a cinematic message in the feed with the global-objective icon and the shortest life of
 * the notice types, 1. The notice is drawn with a Label instead of a Button, so clicks never reach
 * EventStreamManager.ClickEvent from here, and OnClick only logs.
 */
using UnityEngine;

public class ESOCinematic : EventStreamObjectBase
{
    public ESOCinematic() : base()
    {
        eventType = EventStreamType.Cinematic;
    }
    
	public override void CreateEventStreamObjectCinematic(string cinematic_notice)
	{
		DebugDisplay.AddDebugText("ESOGlobalObjective - CreateEventStreamObjectCinematic");

        eventDescription    = cinematic_notice;
        eventIconPath       = "event-icon-globalobjective.png";
        eventLifeMax        = 1f;

        CreateTextureObject();
	} //end CreateEventStreamObjectCinematic
    
    public override void Start()
    {
    } //end Start
    
    public override void Update()
    {
    } //end Update
    
    public override void OnClick()
    {
        DebugDisplay.AddDebugText("CLICKED ON A CINEMATIC EVENT STREAM - AHHHHHHHHHHH");
    } //end OnClick
    
    public override void DrawEventStreamObject()
    {
        // The background is drawn as a Label with the button style, so it looks like the clickable
        // notices but does not react to clicks.
        GUI.Label(new Rect(0, -10, 455, 70)                                     , new GUIContent(string.Empty, "NO HOVER")   , "eventStreamButton");
        
        
        GUI.Label(new Rect(0, 10, eventIconWidth, eventIconHeight)              , new GUIContent(eventIconTexture));
        GUI.Label(new Rect((eventIconWidth + 5), 10
                          , descriptionAreaWidth, descriptionAreaHeight)        , eventDescription, "Text-Event");
        // The same text is drawn again one pixel left and up with another style, and because IMGUI
        // draws in call order this copy sits on top.
        GUI.Label(new Rect((eventIconWidth+ 4), 9
                          , descriptionAreaWidth, descriptionAreaHeight)        , eventDescription, "Text-Event-Wht");
    } //end DrawEventStreamObject
}
