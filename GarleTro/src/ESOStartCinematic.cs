/*
 * Announces a global migration in the feed with a fixed message and a life of 5. It keeps the
 * GlobalMigrationStart delegate given at creation. A click routed through
 * EventStreamManager.ClickEvent reaches OnClick, which invokes that delegate.
 */
using UnityEngine;

public class ESOStartCinematic : EventStreamObjectBase
{
    /// <summary>
    /// Null until the creation method runs, so OnClick needs that call first.
    /// </summary>
    private GlobalMigrationStart func;

    public ESOStartCinematic() : base()
    {
        eventType = EventStreamType.StartCinematic;
    }

    public override void CreateEventStreamObjectStartCinematicNewVariant(GlobalMigrationStart migrate_func)
    {
        DebugDisplay.AddDebugText("ESOFishRoaming - CreateEventStreamObjectStartCinematic");

        eventDescription = "A Global Migration is occurring!! Click to view the migration!!";
        eventIconPath = "event-icon-globalobjective.png";
        eventLifeMax = 5f;

        CreateTextureObject();

        func = migrate_func;

        DebugDisplay.AddDebugText("GLOBAL MIGRATION EVENT CREATED!!");
    } //end CreateEventStreamObjectStartCinematic

    public override void Start()
    {
    } //end Start

    public override void Update()
    {
    } //end Update

    public override void OnClick()
    {
        DebugDisplay.AddDebugText("CLICKED ON A START CINEMATIC EVENT - AHHHHHHHHHHH");
        // Each click invokes the delegate again, and this class keeps no record of earlier calls.
        func();
    } //end OnClick

    public override void DrawEventStreamObject()
    {
        // Uses the same full-notice button layout as the other clickable notices.
        if (GUI.Button(new Rect(0, -10, 455, 70), new GUIContent(string.Empty, "NO HOVER"), "eventStreamButton"))
        {
            EventStreamManager.ClickEvent();
        }


        GUI.Label(new Rect(0, 10, eventIconWidth, eventIconHeight), new GUIContent(eventIconTexture));
        GUI.Label(new Rect((eventIconWidth + 5), 10
                          , descriptionAreaWidth, descriptionAreaHeight), eventDescription, "Text-Event");
        GUI.Label(new Rect((eventIconWidth + 4), 9
                          , descriptionAreaWidth, descriptionAreaHeight), eventDescription, "Text-Event-Wht");
    } //end DrawEventStreamObject
}
