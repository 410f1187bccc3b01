/*
 * Shows a notice for a completed global objective, with its title and a life of 5. It draws only
 * the icon and the text, with no background or button, so it cannot be clicked from here, and
 * OnClick only logs.
 */
using UnityEngine;

public class ESOGlobalObjective : EventStreamObjectBase
{
    public ESOGlobalObjective() : base()
    {
        eventType = EventStreamType.GlobalObjective;
    }
    
	public override void CreateEventStreamObjectGlobalObjectiveCompletion(string global_objective_title)
	{
		DebugDisplay.AddDebugText("ESOGlobalObjective - CreateEventStreamObjectGlobalObjectiveCompletion");
		
        eventDescription    = global_objective_title;
        eventIconPath       = "event-icon-globalobjective.png";
        eventLifeMax        = 5f;

        CreateTextureObject();
	} //end CreateEventStreamObjectGlobalObjectiveCompletion
    
    public override void Start()
    {
    } //end Start
    
    public override void Update()
    {
    } //end Update
    
    public override void OnClick()
    {
        DebugDisplay.AddDebugText("CLICKED ON A GLOBAL OBJECTIVE EVENT STREAM - AHHHHHHHHHHH");
    } //end OnClick
    
    public override void DrawEventStreamObject()
    {
        // Placed at y 5 and 6 instead of the 10 and 9 used by the notices that draw a background.
        GUI.Label(new Rect(0, 5, eventIconWidth, eventIconHeight)               , new GUIContent(eventIconTexture));
        GUI.Label(new Rect((eventIconWidth + 5), 6
                          , descriptionAreaWidth, descriptionAreaHeight)        , eventDescription, "Text-Event");
        // This text copy is offset one pixel left and up and drawn last, so it covers the first.
        GUI.Label(new Rect((eventIconWidth+ 4), 5
                          , descriptionAreaWidth, descriptionAreaHeight)        , eventDescription, "Text-Event-Wht");
    } //end DrawEventStreamObject
}
