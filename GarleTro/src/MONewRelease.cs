/*
 * Announces a newly released item variant, read from the "variantid" metadata, with its image.
 * Loading polls the database for the variant's item data, then fetches a 140x140 image, falling
 * back to the default fish image. After that the message schedules itself for display after a
 * delay of 60. At display time it is dropped while a tutorial is active; otherwise its OK button
 * fades it out and opens the store, and it also fades out after 30.
 */
using UnityEngine;
using System.Collections;

public class MONewRelease : MessageObjectBase
{
    int variantID;
    Texture2D fish_image;
    public float btnWidth;
    public float ok_btn_x_origin;
    public float ok_btn_y_origin;
	public float btnHeight = 51f;

    static Log log = Log.GetLog(typeof(MONewRelease).FullName);

    public MONewRelease()
    {
    }

    public override void StartLoadingMessageData()
    {
        // Get message data ready.
        InitMessageVisuals();

        PelranoLog.Ben("MONewRelease - Load message success");

        variantID = JSONObject.LookupInt(messageInfo.Metadata, "variantid");
        PelranoLog.Ben("MONewRelease - VARIANT RELEASED!" + variantID);

        // Each "[n]" marker in the description becomes a space followed by two newlines.
        messageInfo.Description = messageInfo.Description.Replace("[n]", " \n\n");

        StartCoroutine(WaitForItemData());
    }

    IEnumerator WaitForItemData()
    {
        ItemData item_info = null;

        // Polls every 0.25 seconds with no attempt limit; item data without an image URL counts as
        // not ready yet.
        while (item_info == null)
        {
            item_info = DatabaseManager.GetItemDataForVariant(variantID);

            if (item_info == null || item_info.variantImageURL == null)
            {
                item_info = null;
                yield return new WaitForSeconds(0.25f);
            } 
        }

        PelranoLog.Ben("MONewRelease - VARIANT IMAGE URL = " + item_info.variantImageURL);
        // The "%s" placeholder takes the size "140x140", matching the 140x140 icon in DrawMessage.
        string finalVariantImageURL = item_info.variantImageURL.Replace("%s", "140x140");

        // An empty URL marks the message failed and removes it without requesting a texture.
        if (finalVariantImageURL == null || finalVariantImageURL == string.Empty)
        {
            log.Trace("MONewRelease - VARIANT IMAGE URL IS NULLLLLL");
            messageInfo.Status = MessageStatus.Failed;
            OnRemoval();
            yield break;
        }

        PelranoLog.Ben("MONewRelease - FINAL IMAGE URL = " + finalVariantImageURL);

        NetworkManager.Singleton.LoadTextureObjectFromBaseAssets(finalVariantImageURL, ReleasedFishImageLoaded);
    }

    public void ReleasedFishImageLoaded(Texture2D released_fish_image)
    {
        PelranoLog.Ben("Released Fish MESSAGE - FISH TEXTURE LOADED");
        // Any texture held from an earlier load is destroyed before being replaced.
        if (fish_image != null)
        {
            DestroyImmediate(fish_image);
        }

        // Use the loaded texture, or fall back to the default fish image.
        if (released_fish_image != null)
        {
            fish_image = released_fish_image;
        }
        else
        {
            // A null texture falls back to the shared default fish image, so DrawMessage still has
            // an image.
            fish_image = GUIMasterManager.singleton.defaultFishImage;
        }

        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;
        
        // Loading completes here; the message is handed back to MessageManager by mission type
        // after a delay of 60 rather than shown now.
        GUIGraffitiManager.ExecuteFuncAfterDelayWithString(60, messageInfo.MissionType, MessageManager.StartMessageAfterDelay);
    }

    public override void SendMessageToDisplayAfterDelay()
    {
        // While the tutorial or the guest click tutorial is active, the message is marked failed
        // and removed instead of shown.
        if (GUIStateManager.isTutorialActive || GUIStateManager.BluActiveState == BluActiveStateEnum.GuestClickTutorial)
        {
            PelranoLog.Ben("MOPurchasePrompt - NO LONGER GUEST && GET TOTAL OWNED > 0 - DO NOT SHOW REGISTERED MESSAGE");
            messageInfo.Status = MessageStatus.Failed;
            base.OnRemoval();
        }
        else
        {
            PelranoLog.Ben("MONewRelease - SEND MESSAGE TO DISPLAY");
            MessageManager.SendMessageToDisplay(messageInfo.ID);
        }
    }

    public override void DrawMessage()
    {
        float titleXPos = 0f;
        float titleYPos = 15f;
        float titleWidth = messageInfo.Width;
        float titleHeight = 30f;

        btnWidth = 76f;
        ok_btn_x_origin = (messageInfo.Width / 2) - (btnWidth / 2);
        // The 76-wide OK button is centered and sits 20 above the bottom: for Width 400, Height
        // 300, x = 200 - 38 = 162 and y = 300 - 51 - 20 = 229.
        ok_btn_y_origin = (messageInfo.Height - btnHeight) - 20;

        float iconXPos = 20f;
        float iconYPos = titleYPos + titleHeight + 10f;
        float iconWidth = 140f;
        float iconHeight = 140f;

        float descriptionXPos = iconXPos + iconWidth + 10f;
        float descriptionYPos = iconYPos;
        float descriptionWidth = messageInfo.Width - descriptionXPos - 40f;
        // The description sits right of the icon at x = 20 + 140 + 10 = 170, leaves 40 on the
        // right, and stops 20 above the button: its height is Height - 55 - 51 - 20.
        float descriptionHeight = messageInfo.Height - descriptionYPos - btnHeight - 20f;

        GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));

		// Draw Background.
		GUI.Label(new Rect(0, 0, messageInfo.Width, messageInfo.Height), new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");
		if(!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height , messageInfo.Width, "NO HOVER");
		}

        GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), messageInfo.Title, "txt-title");

        GUI.DrawTexture(new Rect(iconXPos, iconYPos, iconWidth, iconHeight), fish_image);
        GUI.Label(new Rect(descriptionXPos, descriptionYPos, descriptionWidth, descriptionHeight), messageInfo.Description, "txt-description");
        
        if (GUI.Button(new Rect(ok_btn_x_origin, ok_btn_y_origin, btnWidth, btnHeight), new GUIContent(string.Empty, "NO HOVER"), "ok"))
        {
			// Forces the fade-out, removes the message and opens the store in one click.
			MessageDisplayManager.forceMessageFadingOut = true;
            OnClick();
            GUIStateManager.OpenStore();
        }

		if(!GUIMasterManager.IsTooltipSetup())
        {
			GUIMasterManager.SetupToolTip(ok_btn_x_origin, ok_btn_y_origin + btnHeight, btnWidth, "NO HOVER");
		}

		GUIMasterManager.DrawTooltipForGroup();
        GUI.EndGroup();
    }

    public override void OnStart()
    {
        base.OnStart();
        PelranoLog.Ben("PURCHASE AUTOFADE ENGAGE!");
        // After 30, base.OnClick dismisses the message if it is still up.
        GUIGraffitiManager.ExecuteFuncAfterDelay(30f, base.OnClick);
    }

    public override void OnClick()
    {
        if (!isMessageBeingRemoved)
        {
            DebugDisplay.AddDebugText("CLICKED ON A MONewRelease MESSAGE");
            isMessageBeingRemoved = true;
            MessageDisplayManager.FadeCurrentMessageOut();
        }
        else
        {
            DebugDisplay.AddDebugText("MONewRelease ALREADY BEING REMOVED!");
        }
    }

    public override void OnRemoval()
    {
        DebugDisplay.AddDebugText("MONewRelease MESSAGE REMOVED!");
        base.OnRemoval();
    }
}
