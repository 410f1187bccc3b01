/*
 * A text-only message that dismisses itself: the whole panel acts as one invisible button, and
 * OnClick also runs on its own 8 seconds after start.
 */
using UnityEngine;

public class MOTextOnlyFade : MOTextOnly {
    public MOTextOnlyFade() {
    }

    public override void StartLoadingMessageData() {
        PelranoLog.Ben("MOTextOnlyFade - CreateLoginMessageSuccess");
        base.StartLoadingMessageData();
    }

    public override void DrawMessage() {
        base.DrawMessage();
        DrawButtons();
        DrawTooltips();
    }

    public override void DrawButtons() {
        if (GUI.Button(new Rect(0f, 0f, MessageInfo.Width, MessageInfo.Height), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none))
            OnClick();
        if (!GUIMasterManager.IsTooltipSetup())
            GUIMasterManager.SetupToolTip(0f, (0f + MessageInfo.Height), MessageInfo.Width, "NO HOVER");
    }

    public override void OnStart() {
        base.OnStart();
        PelranoLog.Ben("TextOnlyFade Fade Engage");
        // If the user already clicked, the base OnClick finds isMessageBeingRemoved set and
        // ignores this timed call.
        GUIGraffitiManager.ExecuteFuncAfterDelay(8f, new GUIGraffitiManager.DelayedFunction(OnClick));
    }

    public override void OnClick() {
        base.OnClick();
    }

    public override void OnRemoval() {
        base.OnRemoval();
    }
}
