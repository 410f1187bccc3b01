/*
 * Holds the data for one notification as public fields: its type, mission reference, title and
 * description text, icons, reward amounts with matching display strings, flags, and layout numbers
 * for each part. Start and Update are empty, so the component does nothing on its own. Whatever
 * draws the notification reads these fields, and whoever creates it fills them in from the
 * Inspector or from code.
 */
using UnityEngine;

/// <summary>
/// Because this is a MonoBehaviour, it has to be added to a GameObject rather than created with
/// new. Its fields keep their Inspector values until code changes them.
/// </summary>
public class NotificationObject : MonoBehaviour
{
	
	
	/// <summary>
	/// Selects the kind of notification. Fields such as roamingConnectionIcon or missionNumberRef
	/// only matter for some kinds, and nothing in this class checks them against the type.
	/// </summary>
	public NotificationType type; 
	/// <summary>
	/// The mission number reference. used to get the rewards 
	/// </summary>
	public int missionNumberRef; 
	/// <summary>
	/// The title text.
	/// </summary>
	public string titleText;
	/// <summary>
	/// The primary icon. (Icon pulled from art sheet)
	/// </summary>
	public Texture2D primaryIcon;
	/// <summary>
	/// The roaming connection icon. (Roaming connection has a differnt icon)
	/// </summary>
	public Texture2D roamingConnectionIcon;
	/// <summary>
	/// The text next to the prim icon.
	/// </summary>
	public string primIconText;
	/// <summary>
	/// The description text.
	/// </summary>
	public string DescriptionText;
	/// <summary>
	/// The XP reward number.
	/// </summary>
	public int XPRewardNum;
	/// <summary>
	/// The XP reward number string.(The int value as a string format)
	/// </summary>
	public string XPRewardNumString;
	/// <summary>
	/// The sphere health reward number.
	/// </summary>
	public int SphereHealthRewardNum;
	/// <summary>
	/// The sphere health reward number string. (The int value as a string format)
	/// </summary>
	public string SphereHealthRewardNumString;
	/// <summary>
	/// The sphere capacity reward number. 
	/// </summary>
	public int SphereCapacityRewardNum;
	/// <summary>
	/// The sphere capacity reward number string.
	/// </summary>
	public string SphereCapacityRewardNumString;
	/// <summary>
	/// The name of the agent reward.
	/// </summary>
	public string AgentRewardName;
	/// <summary>
	/// Nothing here ties this flag to the reward numbers; a non-zero XPRewardNum with hasReward
	/// false stays exactly as set. In the same way, each NumString is stored apart from its int, so
	/// both must be filled together.
	/// </summary>
	public bool hasReward;
	/// <summary>
	/// Kept separate from hasReward, so an agent reward can be flagged on its own. AgentRewardName
	/// and AgentRewardIcon go with it.
	/// </summary>
	public bool hasAgentReward;
	/// <summary>
	/// Only stored here; this class never fades anything itself.
	/// </summary>
	public bool toFadeNotification;
	/// <summary>
	/// The XP reward icon.
	/// </summary>
	public Texture2D XPRewardIcon;
	/// <summary>
	/// The sphere health reward icon.
	/// </summary>
	public Texture2D SphereHealthRewardIcon;
	/// <summary>
	/// The sphere capacity reward icon.
	/// </summary>
	public Texture2D SphereCapacityRewardIcon;
	/// <summary>
	/// The agent reward icon.
	/// </summary>
	public Texture2D AgentRewardIcon;
	
	//Sizes. All number as a percentage of hardocoded recY/Height width/Height of all notifications.
	//This will determine the size and location of all parts of the notifcation
	/// <summary>
	/// The rec origin x for the whole notification.
	/// </summary>
	public float recOriginX;
	/// <summary>
	/// The rec origin y for the whole notification.
	/// </summary>
	public float recOriginY;
	/// <summary>
	/// The rec width  of the whole notification.
	/// </summary>
	public float recWidth;
	/// <summary>
	/// The rec height of the whole notification.
	/// </summary>
	public float recHeight;	
	/// <summary>
	/// The title text rec origin x.
	/// </summary>
	public float titleTextrecOriginX;
	/// <summary>
	/// The title text rec origin y.
	/// </summary>
	public float titleTextrecOriginY;
	/// <summary>
	/// The title text rec width.
	/// </summary>
	public float titleTextrecWidth;
	/// <summary>
	/// The title text rec height.
	/// </summary>
	public float titleTextrecHeight;	
	/// <summary>
	/// The prim icon rec origin x.
	/// </summary>
	public float primIconrecOriginX;
	/// <summary>
	/// The prim icon rec origin y.
	/// </summary>
	public float primIconrecOriginY;
	/// <summary>
	/// The prim icon rec width.
	/// </summary>
	public float primIconrecWidth;
	/// <summary>
	/// The prim icon rec height.
	/// </summary>
	public float primIconrecHeight;	
	/// <summary>
	/// The descrip text rec origin x.
	/// </summary>
	public float descripTextrecOriginX;
	/// <summary>
	/// The descrip text rec origin y.
	/// </summary>
	public float descripTextrecOriginY;
	/// <summary>
	/// The descrip text rec width.
	/// </summary>
	public float descripTextrecWidth;
	/// <summary>
	/// The descrip text rec height.
	/// </summary>
	public float descripTextrecHeight;	
	/// <summary>
	/// The reward icon row rec origin x.
	/// </summary>
	public float rewardIconRowOriginX;
	/// <summary>
	/// The reward icon row rec origin y.
	/// </summary>
	public float rewardIconRowOriginY;
	/// <summary>
	/// The reward icon rowrec width.
	/// </summary>
	public float rewardIconRowrecWidth;
	/// <summary>
	/// The reward icon rowrec height.
	/// </summary>
	public float rewardIconRowrecHeight;
	/// <summary>
	/// The background image.
	/// </summary>
	public Texture2D backgroundImg;	
	/// <summary>
	/// The connection profile name.
	/// </summary>
	public string connectionProfileName;
	
	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
}
