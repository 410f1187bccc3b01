/*
 * Builds a prompt that offers travel to sphere 15 and unlocks that sphere locally when the prompt
 * goes away. Loading lays out the rectangles, caches styles and GUIContent objects, and requests
 * the icon named by the "icon-url" metadata. MessageTextureLoaded falls back to the default sphere
 * image, then calls SendMessageToDisplay. While a tutorial is active, SendMessageToDisplay
 * subscribes itself to several tutorial and login events. After the tutorial it schedules one
 * timed retry. Finally it either displays the message or, if the message is no longer current,
 * removes it and restarts the flow through MessageManager.StartWorldOceanDay. Both buttons end in
 * OnClick, and OnRemoval posts a side message unless the user travelled.
 */
using UnityEngine;

#pragma warning disable 1591
public class MOWorldOceanDay : MessageObjectBase
{
    /// <summary>
    /// The sphere the travel button goes to; OnRemoval unlocks it locally.
    /// </summary>
    private const int WhaleSphereID = 15;

    private float yBuffer;
    private float closeXPos;
    private float closeYPos;
    private float closeWidth;
    private float closeHeight;
    private float buttonWidth;
    private float buttonHeight;
    private float buttonYOrigin;

    private float descriptionWidth;
    private float descriptionHeight;
    private float descriptionXPos;
    private float descriptionYPos;

    private float titleWidth;
    private float titleHeight;
    private float titleXPos;
    private float titleYPos;

    private float travel_btn_xorigin;

    private float iconXPos;
    private float iconYPos;
    private float iconWidth;
    private float iconHeight;

    private Texture2D icon;

    private GUIStyle borderStyle;
    private GUIStyle travelStyle;
    private GUIStyle descriptionStyle;
    private GUIStyle titleStyle;
    private GUIStyle closeStyle;

    private GUIContent noHoverContent1;
    private GUIContent noHoverContent2;
    private GUIContent closeContent;

    /// <summary>
    /// Set only when the travel button actually starts travel; it decides whether OnRemoval posts
    /// the side message.
    /// </summary>
    private bool userTraveledToWhale;
    /// <summary>
    /// Set while a tutorial blocks display, so the first call after the tutorial ends waits instead
    /// of showing at once.
    /// </summary>
    private bool toDelay;
    /// <summary>
    /// Keeps at most one retry pending, since several subscribed events may each call
    /// SendMessageToDisplay.
    /// </summary>
    private bool delayScheduled;

    public override void StartLoadingMessageData()
    {
        InitMessageVisuals();

        DebugDisplay.AddDebugText("UMLoginPrompt - CreateLoginPrompt");

        titleXPos = 0;
        titleYPos = 10;
        titleWidth = messageInfo.Width;
        titleHeight = 30;

        iconWidth = 306;
        iconHeight = 172;
        // Centres the icon: a width of 500 gives 250 - 153 = 97.
        iconXPos = this.messageInfo.Width / 2 - iconWidth / 2;
        // Places the icon 10 units below the title: 30 + 10 + 10 = 50.
        iconYPos = this.titleHeight + this.titleYPos + 10;

        yBuffer = 15;
        buttonWidth = 97;
        buttonHeight = 42;
        // A height of 400 puts the buttons at 400 - 42 - 15 = 343.
        buttonYOrigin = this.messageInfo.Height - buttonHeight - yBuffer;

        closeWidth = 19;
        closeHeight = 19;
        // Anchors the close button 10 units in from the top-right corner.
        closeXPos = this.MessageInfo.Width - closeWidth - 10;
        closeYPos = 10;

        travel_btn_xorigin = (this.messageInfo.Width / 2) - (this.buttonWidth / 2);

        descriptionWidth = messageInfo.Width;
        descriptionXPos = 0;
        descriptionYPos = iconHeight + iconYPos;
        // The description fills the space from the icon's bottom (50 + 172 = 222) to the button
        // top, e.g. 343 - 222 = 121.
        descriptionHeight = buttonYOrigin - descriptionYPos;

        string whaleImageURL = JSONObject.Lookup(messageInfo.Metadata, "icon-url");

        // Styles and contents are looked up once here and reused by every DrawMessage call.
        this.borderStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("notificationBorder");
        this.travelStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("travel");
        this.descriptionStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("txt-description-center-big");
        this.titleStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("txt-title");
        this.closeStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("close");

        noHoverContent1 = new GUIContent(string.Empty, "NO HOVER");
        noHoverContent2 = new GUIContent(string.Empty, "NO HOVER");
        closeContent = new GUIContent(string.Empty, "NO HOVER");


        // Loading continues in MessageTextureLoaded when the request completes.
        NetworkManager.Singleton.LoadTextureObject(whaleImageURL, this.MessageTextureLoaded);
    }

    public void MessageTextureLoaded(Texture2D icon_texture)
    {
        if (icon_texture == null)
        {
            icon_texture = GUIMasterManager.singleton.defaultSphereImage;
        }

        this.icon = icon_texture;

        DebugDisplay.AddDebugText("CREATE MOWORLDOCEANDAY GOOOOOOOOOO");

        //make sure you are still supposed to come up. its possible it might not be
        SendMessageToDisplay();
    }

    public void SendMessageToDisplay()
    {
        PelranoLog.Ben("MOWORLDOCEANDAY - SEND MESSAGE TO DISPLAY = " + this.toDelay);
        // Removing each handler before adding it keeps repeated calls from stacking duplicate
        // subscriptions.
        if (GUIStateManager.isTutorialActive)
        {
            PelranoLog.Ben("MOWORLDOCEANDAY - SEND MESSAGE TO DISPLAY STOPPED");
            MOTutorial.TutorialFinish -= this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly -= this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelDestroyed -= this.SendMessageToDisplay;
            GUIFirstDiveInPrompt.StartTutorialGuest -= this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.CompleteLoginTutorialPreviouslyCompleted -= this.SendMessageToDisplay;
            MOTutorial.TutorialFinish += this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly += this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelDestroyed += this.SendMessageToDisplay;
            GUIFirstDiveInPrompt.StartTutorialGuest += this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.CompleteLoginTutorialPreviouslyCompleted += this.SendMessageToDisplay;
            // Routes the next call, made once the tutorial is over, through the delayed branch.
            this.toDelay = true;
        }
        else if(this.toDelay)
        {
            PelranoLog.Ben("MOWORLDOCEANDAY - DELAY MSG");
            if (this.delayScheduled)
            {
                return;
            }
            this.delayScheduled = true;
            // When the timeout fires, both flags are cleared and the check runs again; if a
            // tutorial is active by then, the method subscribes again.
            TimingManager.setTimeout(30, () =>
            {
                this.delayScheduled = false;
                this.toDelay = false;
                SendMessageToDisplay();     
            });
        }
        else
        {
            PelranoLog.Ben("MOWORLDOCEANDAY - DRAW MSG");
            //make sure you are still supposed to come up. its possible it might not be
            if (!MessageManager.IsMessageCurrent(messageInfo.ID))
            {
                base.OnRemoval();

                MessageManager.StartWorldOceanDay();
            }
            else
            {
                messageInfo.Status = MessageStatus.Loaded;
                messageLoaded = true;
                MessageManager.SendMessageToDisplay(messageInfo.ID);
            }
            // Handlers are dropped in both outcomes so later tutorial or login events don't
            // re-enter this method.
            MOTutorial.TutorialFinish -= this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly -= this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelDestroyed -= this.SendMessageToDisplay;
            GUIFirstDiveInPrompt.StartTutorialGuest -= this.SendMessageToDisplay;
            GUILoginSignupPanel.Singleton.CompleteLoginTutorialPreviouslyCompleted -= this.SendMessageToDisplay;
        }
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnClick()
    {
        // Flags removal before fading so overrides and callers can tell the message is leaving.
        isMessageBeingRemoved = true;
        MessageDisplayManager.FadeCurrentMessageOut();

        base.OnClick();
    }

    public override void OnRemoval()
    {
        PelranoLog.Ben("MOWORLDOCEANDAY - MESSAGE - REMOVAL");

        // The side message is posted only when the user did not travel; the sphere unlock after it
        // always runs.
        if(!this.userTraveledToWhale)
        {
            SideMessageManager.WorldOceanDay();
        }

        // Whale sphere
        GUITravelWidget.LocalUnlockSphere(WhaleSphereID);

        base.OnRemoval();
    }

    public override void DrawMessage()
    {
        GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));
        GUI.Label(new Rect(0, 0, messageInfo.Width, messageInfo.Height), noHoverContent1, borderStyle);

        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
        }

        //---------Message title--------------------------------
        GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), messageInfo.Title, titleStyle);

        GUI.Label(new Rect(iconXPos, iconYPos, iconWidth, iconHeight), this.icon);
        GUI.Label(new Rect(descriptionXPos, descriptionYPos, descriptionWidth, descriptionHeight), messageInfo.Description, descriptionStyle);

        //---------Travel button--------------------------------
        if (GUI.Button(new Rect(travel_btn_xorigin, buttonYOrigin, buttonWidth, buttonHeight), noHoverContent2, this.travelStyle))
        {
            // Travel starts only if the user is elsewhere, so pressing it while already at the
            // sphere still leads to the side message on removal.
            if(SphereManager.GetCurrentSphere() != WhaleSphereID)
            {
                // Forces a cinematic for this travel; the close button clears the flag instead.
                GUIStateManager.forceCinematic = true;
                GUIStateManager.TravelToSphere(WhaleSphereID);
                this.userTraveledToWhale = true;
            }

            OnClick();
            // Reports the accepted prompt after OnClick has started the fade.
            Metrics.Report(new[] { "WOD", "Prompt", "Yes" });
        }

        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(travel_btn_xorigin, buttonYOrigin + buttonHeight, buttonWidth, "NO HOVER");
        }

        if (GUI.Button(new Rect(closeXPos, closeYPos, closeWidth, closeHeight), closeContent, this.closeStyle))
        {
            GUIStateManager.forceCinematic = false;
            OnClick();
            // Reports the declined prompt.
            Metrics.Report(new[] { "WOD", "Prompt", "No" });
        }

        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(travel_btn_xorigin, buttonYOrigin + buttonHeight, buttonWidth, "NO HOVER");
        }

        GUIMasterManager.DrawTooltipForGroup();

        GUI.EndGroup();
    }
}
