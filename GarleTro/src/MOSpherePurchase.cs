/*
 * Builds a sphere purchase story message on the MOFacebookStory layout. Loading sets default icons
 * and fixed positions for the close button, title, image, description and share button. It then
 * loads the image named by the SphereData returned for AdditionalIntData, or falls back to the
 * default fish image. The other overrides only forward to the base class.
 */
using UnityEngine;

public class MOSpherePurchase : MOFacebookStory {
    public MOSpherePurchase() {
    }

    public override void StartLoadingMessageData() {
        InitMessageVisuals();
        messageIcon = GUIMasterManager.singleton.defaultFishImage;
        smallMessageIcon = GUIMasterManager.singleton.defaultSmallMessageIcon;
        closeWidth = 19f;
        closeHeight = 19f;
        closeXPos = (messageInfo.Width - closeHeight) - 5f;
        closeYPos = 5f;
        titleXPos = 0f;
        titleYPos = 10f;
        titleWidth = messageInfo.Width;
        titleHeight = 30f;
        iconWidth = 95f;
        iconHeight = 95f;
        iconYPos = titleYPos + titleHeight + 10f;
        iconXPos = 20f;
        // The description fills the space right of the image. For Width 400, x = 20 + 95 + 20 =
        // 135 and width = 400 - 135 - 20 = 245, and the centred share button starts at 162.
        descriptionXPos = (iconXPos + iconWidth) + 20f;
        descriptionWidth = (messageInfo.Width - descriptionXPos) - 20f;
        descriptionYPos = iconYPos;
        descriptionHeight = iconHeight;
        shareWidth = 76f;
        shareHeight = 51f;
        shareXPos = (messageInfo.Width / 2f) - (shareWidth / 2f);
        shareYPos = messageInfo.Height - shareHeight - 15f;
        SphereData data = SphereDataManager.GetData(messageInfo.AdditionalIntData);
        imageURL = data.imageURL;
        if (imageURL != null && imageURL != string.Empty) {
            // The stored path loses its first 11 characters and is prefixed with
            // NetworkManager.apiImageAssetsURL before loading.
            imageURL = NetworkManager.apiImageAssetsURL + imageURL.Substring(11);
            PelranoLog.Ben("MOSpherePurchase - POST TRIM - imageURL = " + imageURL);
            NetworkManager.Singleton.LoadTextureObject(imageURL, MessageTextureLoaded);
        }
        else {
            PelranoLog.Ben("MOFacebookStory - variantImageURL NULL/EMPTY - use default");
            MessageTextureLoaded(messageIcon);
        }
    }

    public override void DrawSmallMessage() {
        base.DrawSmallMessage();
    }

    public override void DrawMessage() {
        base.DrawMessage();
    }

    public override void OnStart() {
        base.OnStart();
    }

    public override void OnClick() {
        base.OnClick();
    }

    public override void OnRemoval() {
        base.OnRemoval();
    }
}
