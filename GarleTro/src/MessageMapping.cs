/*
 * Maps message type names to the Type of the class that handles each message, through one lazily
 * built instance. The table is filled once in the private constructor the first time
 * GetMessageHandlerType is called, and every later call reads that same dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageMapping 
{
    /// <summary>
    /// Keys use the default string comparer, so lookups are ordinal and case-sensitive.
    /// </summary>
    private Dictionary<string,System.Type> messageMapping;
    private static MessageMapping _singleton;

    private MessageMapping()
    {
        // Add mapping for message_types -> message prefabs
        messageMapping = new Dictionary<string, System.Type>();
        // Dictionary.Add throws on a duplicate key, so each type name may appear only once in this
        // list.
        messageMapping.Add("FirstDiveIn", typeof(MOFirstDiveIn));
        messageMapping.Add("LoginSuccess", typeof(MOLoginSuccess));
        messageMapping.Add("GuestLogin", typeof(MOGuestLogin));
        messageMapping.Add("GiftReceived", typeof(MOGiftReceived));
        messageMapping.Add("FacebookStory", typeof(MOFacebookStory));
        messageMapping.Add("SpherePurchased", typeof(MOSpherePurchase));
        messageMapping.Add("GalleryIntro", typeof(MOGalleryIntro));
        messageMapping.Add("ElneDexIntro", typeof(MOElneDexIntro));
        messageMapping.Add("RegisterPrompt", typeof(MORegisterPrompt));
        messageMapping.Add("PurchasePrompt", typeof(MOPurchasePrompt));
        messageMapping.Add("InviteSent", typeof(MOInviteSent));
        messageMapping.Add("ProUpgrade", typeof(MOProUpgrade));
        messageMapping.Add("ProUpgradeSuccess", typeof(MOProUpgradeSuccess));
        messageMapping.Add("NewRelease", typeof(MONewRelease));
        messageMapping.Add("UniqueRoamerArrival", typeof(MOUniqueRoamerArrival));
        messageMapping.Add("SmallMessage", typeof(MOSmallMessage));
        messageMapping.Add("WorldOceanDay", typeof(MOWorldOceanDay));
        messageMapping.Add("TextOnlyFade", typeof(MOTextOnlyFade));
        messageMapping.Add("Tutorial", typeof(MOTutorial));
        messageMapping.Add("GuestTutorial", typeof(MOGuestTutorial));
        messageMapping.Add("ClickTutorial", typeof(MOClickTutorial));
    }

    static private MessageMapping singleton
    {
        get
        {
            // Built on first access; the private constructor means this property is the only way
            // to reach the table.
            if (_singleton == null)
            {
                _singleton = new MessageMapping();
            }
            return _singleton;
        }
    }


    static public System.Type GetMessageHandlerType(string messageType)
    {
        // The indexer throws KeyNotFoundException for a name not registered above, such as
        // "Unknown"; it never returns null, because every registered value is a typeof result.
        return singleton.messageMapping[messageType];
    }
}
