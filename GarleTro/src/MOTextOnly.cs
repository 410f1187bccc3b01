/*
 * Base text-only message: loading marks it Loaded and displays it at once, and drawing lays out a
 * bordered panel with a title and a description. DrawMessage opens a GUI group and leaves it open.
 * DrawButtons places the OK button from positions DrawMessage computes, and DrawTooltips draws the
 * tooltip and closes the group, so subclasses call the three in that order each frame. OnClick
 * fades the message out once and runs its callback.
 */
using UnityEngine;

public class MOTextOnly : MessageObjectBase {
    public float btnWidth;
    public float ok_btn_x_origin;
    public float ok_btn_y_origin;
    /// <summary>
    /// Subclass button layouts, such as the sign-up prompt, also use this height.
    /// </summary>
    public float btnHeight = 51f;

    public MOTextOnly() {
    }

    public override void StartLoadingMessageData() {
        InitMessageVisuals();
        PelranoLog.Ben("MOTextOnly - CreateLoginMessageSuccess");
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;
        MessageManager.SendMessageToDisplay(messageInfo.ID);
    }

    /// <summary>
    /// Empty, so this type ignores a delayed display request; subclasses that defer display
    /// override it.
    /// </summary>
    public override void SendMessageToDisplayAfterDelay() {
    }

    public override void DrawMessage() {
        float xPos = 0f;
        float title_y_origin = 15f;
        float title_width = messageInfo.Width;
        float title_height = 30f;
        btnWidth = 76f;
        ok_btn_x_origin = (messageInfo.Width / 2f) - (btnWidth / 2f);
        ok_btn_y_origin = (messageInfo.Height - btnHeight) - 20f;
        float descUXPos = 20f;
        float descUYPos = (title_y_origin + title_height) + 10f;
        float descUWidth = messageInfo.Width - 40f;
        // The description fills the space between the title and the button. For Height 300, y = 15
        // + 30 + 10 = 55 and height = 300 - 55 - 51 - 20 = 174.
        float descUHeight = messageInfo.Height - descUYPos - btnHeight - 20f;
        GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));
        GUI.Label(new Rect(0f, 0f, messageInfo.Width, messageInfo.Height), new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");
        if (!GUIMasterManager.IsTooltipSetup())
            GUIMasterManager.SetupToolTip(0f, (0f + messageInfo.Height), messageInfo.Width, "NO HOVER");
        GUI.Label(new Rect(xPos, title_y_origin, title_width, title_height), messageInfo.Title, "txt-title");
        GUI.Label(new Rect(descUXPos, descUYPos, descUWidth, descUHeight), messageInfo.Description, "txt-description");
    }

    public virtual void DrawButtons() {
        if (GUI.Button(new Rect(ok_btn_x_origin, ok_btn_y_origin, btnWidth, btnHeight), new GUIContent(string.Empty, "NO HOVER"), "ok"))
            OnClick();
        if (!GUIMasterManager.IsTooltipSetup())
            GUIMasterManager.SetupToolTip(ok_btn_x_origin, (ok_btn_y_origin + btnHeight), btnWidth, "NO HOVER");
    }

    public void DrawTooltips() {
        GUIMasterManager.DrawTooltipForGroup();
        GUI.EndGroup();
    }

    public override void OnStart() {
        base.OnStart();
    }

    public override void OnClick() {
        // isMessageBeingRemoved stops repeated clicks or timers from starting a second fade or
        // running the callback again.
        if (!isMessageBeingRemoved) {
            DebugDisplay.AddDebugText("CLICKED ON A MOTextOnly MESSAGE");
            isMessageBeingRemoved = true;
            MessageDisplayManager.FadeCurrentMessageOut();
            if (messageInfo.MessageCallback != null)
                messageInfo.MessageCallback();
        }
        else
            DebugDisplay.AddDebugText("MOTextOnly ALREADY BEING REMOVED!");
    }

    public override void OnRemoval() {
        DebugDisplay.AddDebugText("MOTextOnly MESSAGE REMOVED!");
        base.OnRemoval();
    }
}
