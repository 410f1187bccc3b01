/*
 * Builds a notification that shows a fish variant image beside a description, with an OK button.
 * StartLoadingMessageData first works out every rectangle from the message's width and height. It
 * then reads a variant id from the metadata and requests that variant's image.
 * ReleasedFishImageLoaded runs either as the texture callback or directly with the default image
 * when there is no URL; it marks the message loaded and hands it to MessageManager for display.
 * DrawMessage paints the stored layout each GUI pass, and the OK button goes through OnClick,
 * which uses isMessageBeingRemoved to fade the message out only once.
 */
using System;
using UnityEngine;

#pragma warning disable 1591

public class MOUniqueRoamerArrival : MessageObjectBase
{
    private int variantID;
    /// <summary>
    /// Starts as the default fish image and is replaced only by a non-null loaded texture.
    /// </summary>
    private Texture2D roamingImage;

    public float ok_btn_x_origin;
    public float ok_btn_y_origin;
    /// <summary>
    /// btnWidth is reset to 76 when loading starts, so any value assigned beforehand is
    /// overwritten; btnHeight keeps whatever it holds.
    /// </summary>
    public float btnHeight = 51;
    public float btnWidth = 76;

    /// <summary>
    /// Never assigned, so the title starts at the group's left edge (0).
    /// </summary>
    private float title_x_origin;
    private float title_width;
    private float title_y_origin = 15;
    private float title_height = 30;

    private float fish_y_origin;
    private float fish_x_origin = 20;
    private float fish_width = 170;
    private float fish_height = 100;

    private float description_x_origin;
    private float description_y_origin;
    private float description_width;
    private float description_height;

    /// <summary>
    /// Used only to trace the missing-URL case.
    /// </summary>
    static Log log = Log.GetLog(typeof(MOUniqueRoamerArrival).FullName);
    
    public override void StartLoadingMessageData()
    { 
        InitMessageVisuals();

        roamingImage = GUIMasterManager.singleton.defaultFishImage;

        this.title_width = messageInfo.Width;

        btnWidth = 76;
        // Centres the button: a width of 400 gives 200 - 38 = 162.
        this.ok_btn_x_origin = (messageInfo.Width / 2f) - (btnWidth / 2f);
        // Leaves a 20-unit bottom margin below the button.
        this.ok_btn_y_origin = messageInfo.Height - btnHeight - 20;
        
        // Puts the image under the title with a 10-unit gap: 15 + 30 + 10 = 55.
        this.fish_y_origin = title_y_origin + title_height + 10;

        // The description sits right of the image, at 20 + 170 + 10 = 200, and its width leaves a
        // 40-unit right margin.
        this.description_x_origin = fish_x_origin + fish_width + 10;
        this.description_y_origin = this.fish_y_origin;
        this.description_width = messageInfo.Width - description_x_origin - 40;
        // Fills the space down to the button's top margin: a height of 300 gives 300 - 55 - 51 -
        // 20 = 174.
        this.description_height = messageInfo.Height - description_y_origin - btnHeight - 20 ;

        PelranoLog.Ben("MOUniqueRoamerArrival - Load message success");


        string TEMPURL = null;
            // The variant id comes from the "variantid" metadata key.
            this.variantID = JSONObject.LookupInt(this.messageInfo.Metadata,"variantid");
            PelranoLog.Ben("MOUniqueRoamerArrival - VARIANT TO VIEW!" + this.variantID);
             ItemData TEMPID = DatabaseManager.GetItemDataForVariant(this.variantID);
            if (TEMPID != null)
            {   
                PelranoLog.Ben("MOUniqueRoamerArrival - VARIANT IMAGE URL = " + TEMPID.variantImageURL);
                // Fills the URL's "%s" placeholder with the size token "140x140".
                TEMPURL = TEMPID.variantImageURL.Replace("%s","140x140");
            }
           
            // A missing variant and an empty URL both fall through to the default image.
            if (TEMPURL != null && TEMPURL != string.Empty)
            {
                PelranoLog.Ben("MOUniqueRoamerArrival - FINAL IMAGE URL = " + TEMPURL);             
                NetworkManager.Singleton.LoadTextureObjectFromBaseAssets(TEMPURL, this.ReleasedFishImageLoaded);

            }
            else
            {
                 log.Trace("MOUniqueRoamerArrival - VARIANT IMAGE URL IS NULLLLLL");
                // Called directly so the message still finishes loading and is shown with the
                // default image.
                this.ReleasedFishImageLoaded(roamingImage);
            }     
    }

    public void ReleasedFishImageLoaded(Texture2D released_fish_image)
    {
        if(released_fish_image != null)
        {
            roamingImage = released_fish_image;
            PelranoLog.Ben("Released Fish MESSAGE - FISH TEXTURE LOADED");
        }
        else
        {
            PelranoLog.Ben("MOUniqueRoamerArrival: null gift image, using default");
        }

        // Runs whether or not a texture arrived, so a failed download never leaves the message
        // stuck unloaded.
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;
        MessageManager.SendMessageToDisplay(messageInfo.ID);   
    }

    public override void DrawMessage()
    {
        GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));
        GUI.Label(new Rect(0, 0, messageInfo.Width, messageInfo.Height), new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");

        // Sets up the whole-message tooltip only if none is already set up.
        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
        }

        GUI.Label(new Rect(title_x_origin, title_y_origin, title_width, title_height), messageInfo.Title, "txt-title");
    
        GUI.DrawTexture(new Rect(this.fish_x_origin, this.fish_y_origin, this.fish_width, this.fish_height), roamingImage);
        
        GUI.Label(new Rect(this.description_x_origin, this.description_y_origin, this.description_width, this.description_height), messageInfo.Description, "txt-description");

        if (GUI.Button(new Rect(this.ok_btn_x_origin, this.ok_btn_y_origin, this.btnWidth, this.btnHeight), new GUIContent(string.Empty, "NO HOVER"), "ok"))
        {
            MessageDisplayManager.forceMessageFadingOut = true;
            // The message callback runs only on the first press, before OnClick sets the removal
            // flag, so extra clicks during the fade don't repeat it.
            if (!isMessageBeingRemoved)
            {
                messageInfo.MessageCallback();
            }

            OnClick();
        }

        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(this.ok_btn_x_origin, this.ok_btn_y_origin + this.btnHeight, this.btnWidth, "NO HOVER");
        }

        GUIMasterManager.DrawTooltipForGroup();

        GUI.EndGroup();
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    /// <summary>
    /// The first call flags removal and starts the fade; any later call only logs.
    /// </summary>
    public override void OnClick()
    {
        if(!isMessageBeingRemoved)
        {
            DebugDisplay.AddDebugText("CLICKED ON A MOUniqueRoamerArrival MESSAGE");
            isMessageBeingRemoved = true;
            MessageDisplayManager.FadeCurrentMessageOut();
        }
        else
        {
            DebugDisplay.AddDebugText("MOUniqueRoamerArrival ALREADY BEING REMOVED!");
        }
        
    }

    public override void OnRemoval()
    {
        DebugDisplay.AddDebugText("MOUniqueRoamerArrival MESSAGE REMOVED!");

        base.OnRemoval();
    }
}
