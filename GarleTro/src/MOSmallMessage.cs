/*
 * Shows a small corner notification. Loading reads its text and optional icon URL from the message
 * metadata and lays out the icon and text. Once the icon is resolved, it marks the message Loaded
 * and hands it to MessageManager for small-message display. Three flags guard the lifecycle:
 * smallMessageClickState after the first click, isSmallMessageFading once a fade starts, and
 * smallMessageCompleteState after removal. OnStart arms a 5-second auto-fade, a click on the panel
 * runs a subtype action and fades it out, and OnRemoval does its teardown once.
 */
using UnityEngine;

public class MOSmallMessage : MessageObjectBase {
    public Log log = Log.GetLog(typeof(MOSmallMessage).FullName);
    public float smallMessageWidth;
    public float smallMessageHeight;
    public float smallMessageXPos;
    public float smallMessageYPos;
    public string smallMessageTxt;
    public float smallMessageTxtWidth;
    public float smallMessageTxtHeight;
    public float smallMessageTxtXPos;
    public float smallMessageTxtYPos;
    public Texture2D smallMessageIcon;
    public float smallMessageIconWidth;
    public float smallMessageIconHeight;
    public float smallMessageIconXPos;
    public float smallMessageIconYPos;
    public bool smallMessageCompleteState;
    public bool smallMessageClickState;
    public bool isSmallMessageFading;
    public bool clickCloseButton;

    public MOSmallMessage() {
    }

    public override void StartLoadingMessageData() {
        InitMessageVisuals();
        PelranoLog.Ben("MOSmallMessage - CreateMessageSuccess");
        smallMessageIcon = GUIMasterManager.singleton.defaultSmallMessageIcon;
        smallMessageWidth = 300f;
        smallMessageHeight = 80f;
        smallMessageIconWidth = 60f;
        smallMessageIconHeight = 60f;
        smallMessageIconXPos = 10f;
        smallMessageIconYPos = 10f;
        smallMessageTxt = JSONObject.Lookup(messageInfo.Metadata, "small-msg-text");
        // A positive AdditionalIntData replaces every "[n]" in the text, so 3 turns "[n] new" into
        // "3 new". Only this Replace depends on the if; the layout lines below run on every load.
        if (messageInfo.AdditionalIntData > 0)
            smallMessageTxt = smallMessageTxt.Replace("[n]", messageInfo.AdditionalIntData.ToString());

            smallMessageTxtHeight = smallMessageHeight - 20f;
            // Text starts 10 px right of the icon: x = 10 + 60 + 10 = 80, width = 300 - 80 - 10 =
            // 210, height = 80 - 20 = 60.
            smallMessageTxtXPos = ((smallMessageIconXPos + smallMessageIconWidth) + 10f);
            smallMessageTxtWidth = (smallMessageWidth - smallMessageTxtXPos) - 10f;
            smallMessageTxtYPos = smallMessageIconYPos;
            PelranoLog.Ben("MOSmallMessage - LoadSmallMessageURL");
            string _smallMessageIconURL = null;
            _smallMessageIconURL = JSONObject.Lookup(messageInfo.Metadata, "small-msg-icon-url");
            // Without an icon URL the default icon is passed straight to the callback, so loading
            // still completes synchronously.
            if (_smallMessageIconURL != null && _smallMessageIconURL != string.Empty) {
                PelranoLog.Ben("MOSmallMessage - smallMessageIconURL NOT NULL/EMPTY");
                NetworkManager.Singleton.LoadTextureObject(_smallMessageIconURL, SmallMessageTextureLoaded);
            }
            else {
                PelranoLog.Ben("MOSmallMessage - smallMessageIconURL NULL/EMPTY - use default");
                SmallMessageTextureLoaded(smallMessageIcon);
            }
    }

    public virtual void SmallMessageTextureLoaded(Texture2D small_texture) {
        // A null texture from the loader keeps the default icon set during loading, so display
        // goes ahead either way.
        if (small_texture != null)
            smallMessageIcon = small_texture;
        else
            PelranoLog.Ben("MOSmallMessage - small_texture NULL/EMPTY - use default");
        PelranoLog.Ben("MOSmallMessage LOADED");
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;
        MessageManager.SendSmallMessageToDisplay(messageInfo.ID);
    }

    public override void DrawSmallMessage() {
        // Right-aligned 10 px from the screen edge: with ScreenWidth 1024 the panel starts at 1024
        // - 300 - 10 = 714.
        smallMessageXPos = (CameraManager.ScreenWidth - smallMessageWidth) - 10f;
        // Anchored 30 px above the personal panel button row.
        smallMessageYPos = (CameraManager.ScreenVOffset + CameraManager.ScreenHeight) - GUIPersonalPanel.btnHeight - 30f - smallMessageHeight;
        GUI.BeginGroup(new Rect(smallMessageXPos, smallMessageYPos, smallMessageWidth, smallMessageHeight));
        GUI.Label(new Rect(0f, 0f, smallMessageWidth, smallMessageHeight), string.Empty, "notificationSmallBorder");
        GUI.Label(new Rect(smallMessageIconXPos, smallMessageIconYPos, smallMessageIconWidth, smallMessageIconHeight), smallMessageIcon);
        GUI.Label(new Rect(smallMessageTxtXPos, smallMessageTxtYPos, smallMessageTxtWidth, smallMessageTxtHeight), smallMessageTxt, "txt-smallmessage");
        // An unstyled button covering the whole panel makes a click anywhere on it call OnClick.
        if (GUI.Button(new Rect(0f, 0f, smallMessageWidth, smallMessageHeight), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none))
            OnClick();
        if (!GUIMasterManager.IsTooltipSetup())
            GUIMasterManager.SetupToolTip(0f, (0f + smallMessageHeight), smallMessageWidth, "NO HOVER");
        GUIMasterManager.DrawTooltipForGroup();
        GUI.EndGroup();
    }

    public override void DrawMessage() {
    }

    public override void OnStart() {
        // A message already clicked or removed before it starts neither registers as active nor
        // arms the timer.
        if (!smallMessageCompleteState && !smallMessageClickState) {
            GUIStateManager.SmallMessageActivated();
            GUIGraffitiManager.ExecuteFuncAfterDelay(5f, new GUIGraffitiManager.DelayedFunction(OnAutoFade));
        }
    }

    public override void OnAutoFade() {
        // The timer fires after 5 seconds even if the user acted; these flags make it a no-op once
        // the message was clicked, removed or is already fading.
        if (!smallMessageCompleteState && !isSmallMessageFading && !smallMessageClickState) {
            PelranoLog.Ben("MOSmallMessage AUTOFADE SMALL MESSAGE");
            isSmallMessageFading = true;
            SmallMessageDisplayManager.FadeCurrentMessageOut();
        }
    }

    public override void OnClick() {
        if (!smallMessageCompleteState && !smallMessageClickState) {
            // A click while an auto-fade is under way skips the action and a second fade but still
            // records the click.
            if (!isSmallMessageFading) {
                switch (messageInfo.MissionSubType) {
                    case "connection":
                        PelranoLog.Ben("MOSmallMessage - ONCLICK - OPEN CONNECTION PANEL");
                        GUIStateManager.OpenConnectionPanel();
                        break;

                    default:
                        PelranoLog.Ben("MOSmallMessage - DEFAULT ON CLICK");
                        break;
                }
                PelranoLog.Ben("CLICKED ON A MOSmallMessage MESSAGE - FADE OUT");
                isSmallMessageFading = true;
                SmallMessageDisplayManager.FadeCurrentMessageOut();
            }
            // Set on the first click so later clicks and the pending auto-fade do nothing.
            smallMessageClickState = true;
        }
    }

    public override void OnRemoval() {
        // smallMessageCompleteState lets this run once: the message is marked Failed, removed
        // through the base class, then SmallMessageDisplayManager.RemoveMessage is called.
        if (!smallMessageCompleteState) {
            PelranoLog.Ben("MOSmallMessage SMALL MESSAGE FORCE REMOVAL!");
            smallMessageCompleteState = true;
            messageInfo.Status = MessageStatus.Failed;
            base.OnRemoval();
            SmallMessageDisplayManager.RemoveMessage();
        }
    }
}
