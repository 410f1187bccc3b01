/*
 * Builds the pop-up notification cards for roaming, connection, score, limited-edition, mission
 * and collection events. Each kind follows the same chain: a public static entry forwards to the
 * singleton instance, an instance method starts a coroutine, and that coroutine instantiates a
 * NotificationObject from the prefab. The coroutine then fills in the card's type, texts, layout
 * rectangles and images. SetupVisualArrangement writes the shared base layout (a 557 by 189 card,
 * centered horizontally and 35 from the top) and the background texture, so any per-type layout
 * changes must be made after it. All images load through three Import coroutines that differ only
 * in their base URL. They hand each result back through the shared texture field, which every
 * caller copies before it yields again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Expects a single instance in the scene. Every static entry point routes through the instance
/// captured in Awake, and all coroutines run on this MonoBehaviour, so Unity stops them if its
/// GameObject is deactivated or destroyed.
/// </summary>
public class NotificationManager : MonoBehaviour 
{
	/// <summary>
	/// Set by the first Awake and never cleared here. Every static Create method dereferences it,
	/// so calling one before any instance has woken throws a NullReferenceException.
	/// </summary>
	private static NotificationManager singleton;
	
	/// <summary>
	/// Instantiated once per notification. It must carry a NotificationObject component, because
	/// CreateNotificationObject returns the result of GetComponent and every coroutine writes to it
	/// at once.
	/// </summary>
	public GameObject		NotificationObjectPrefabRef;
	
	public string			collectedVariantName;
	/// <summary>
	/// Shared result slot for every Import* coroutine. Each download writes here, and the caller
	/// copies it right after its yield, before the next download can overwrite it. If a download
	/// fails, the field is cleared, so the caller copies no texture rather than a stale one.
	/// </summary>
	public Texture2D		SUPERHACKtexture;
	
	// store the height and width of the notifictaion background, in order to center it
	private	float		notificationBGWidth = 557;
	/// <summary>
	/// Besides feeding SetupVisualArrangement, the width is used to center wide icons. A 440-wide
	/// icon gets origin X (557 - 440) / 2 = 58.5, and a 400-wide one gets 78.5.
	/// </summary>
	private	float		notificationBGHeight = 189; 

	
    /// <summary>
    /// Keeps the first instance as the target of all static calls. A later instance only logs a
    /// warning and stays alive, but static calls never reach it.
    /// </summary>
    private void Awake()
    {
        if (NotificationManager.singleton == null)
        {
            NotificationManager.singleton = this;
        }
        else
        {
            Log.Main.Warning("NotificationManager attempted an additional instantiation");
        }
    }

    // CREATE A SEND ROAMING NOTIFICATION
    public static void CreateSendRoamingNotification(string roamingVariantName, string destinationName, Texture2D destinationImage)
    {
        singleton._CreateSendRoamingNotification(roamingVariantName, destinationName, destinationImage);
    }

    public void _CreateSendRoamingNotification(string roamingVariantName, string destinationName, Texture2D destinationImage)
    {
        // Starting a coroutine lets the caller return at once. The card object exists from this
        // frame on, and its images fill in over later frames as the downloads finish.
        StartCoroutine(_ReallyCreateSendRoamingNotification(roamingVariantName, destinationName, destinationImage));
    }

    /// <summary>
    /// Uses the caller's destination texture directly as the icon, so the only download this card
    /// makes is the background inside SetupVisualArrangement.
    /// </summary>
    IEnumerator _ReallyCreateSendRoamingNotification(string roamingVariantName, string destinationName, Texture2D destinationImage)
    {
        NotificationObject newSendRoamingNotification = CreateNotificationObject();
        newSendRoamingNotification.type = NotificationType.Roaming;

        // created a mission number for this notification type, so that the name of the variant doesnt need to be passed in, as it is already packaged in the description
        newSendRoamingNotification.missionNumberRef = 46;

        // Must run before the offsets below, because it overwrites every rectangle field. Any
        // per-type nudge written before this call would be lost.
        yield return StartCoroutine(SetupVisualArrangement(newSendRoamingNotification));

        // format + set description text
        newSendRoamingNotification.titleText = roamingVariantName;
        // The variant name goes only into the title. For example, a destination of Asia gives
        // "Sent to roam ElneDex in Asia! It will return later."
        newSendRoamingNotification.DescriptionText = "Sent to roam ElneDex in " + destinationName + "! It will return later.";

        // set destination image
        newSendRoamingNotification.primaryIcon = destinationImage;

        // Nudges the base layout: the description moves from (108, 62.5) to (118, 82.5), and the
        // icon moves from x 15 to x 25.
        newSendRoamingNotification.descripTextrecOriginX = newSendRoamingNotification.descripTextrecOriginX + 10;
        newSendRoamingNotification.descripTextrecOriginY = newSendRoamingNotification.descripTextrecOriginY + 20;
        newSendRoamingNotification.primIconrecOriginX = newSendRoamingNotification.primIconrecOriginX + 10;

        newSendRoamingNotification.toFadeNotification = true;
    }

    // CREATE A CLICK SHARED ROAMING NOTIFICATION
    public static void CreateClickSharedRoamingNotification(string roamingOwnerName, string roamingOwnerProfilePic, int sphereID)
    {
        singleton._CreateClickSharedRoamingNotification(roamingOwnerName, roamingOwnerProfilePic, sphereID);
    }

    public void _CreateClickSharedRoamingNotification(string roamingOwnerName, string roamingOwnerProfilePic, int sphereID)
    {
        StartCoroutine(_ReallyCreateClickSharedRoamingNotification(roamingOwnerName, roamingOwnerProfilePic, sphereID));
    }

    /// <summary>
    /// Shows another player's roaming fish. The base layout is applied before the picture download,
    /// so the texts and rectangles are in place while the avatar loads.
    /// </summary>
    IEnumerator _ReallyCreateClickSharedRoamingNotification(string roamingOwnerName, string roamingOwnerProfilePic, int sphereID)
    {
        NotificationObject newClickSharedRoamingNotification = CreateNotificationObject();

        newClickSharedRoamingNotification.connectionProfileName = roamingOwnerName;
        newClickSharedRoamingNotification.type = NotificationType.Roaming;

        // created a mission number for this notification type, so that the name of the variant doesnt need to be passed in, as it is already packaged in the description
        newClickSharedRoamingNotification.missionNumberRef = 46;

        yield return StartCoroutine(SetupVisualArrangement(newClickSharedRoamingNotification));

        // format + set description text

        
        string geoLocation = SphereDataManager.GetGeoLocationSphereName(sphereID);

        // The title is fixed. The location in the description comes from the sphere data, looked
        // up by sphereID.
        newClickSharedRoamingNotification.titleText = "Connection Moment!";
        newClickSharedRoamingNotification.DescriptionText = "This is " + roamingOwnerName + "'s fish from " + geoLocation + ". Click on the fish to view their profile.";

		// Three-way choice of picture source. An empty or null name loads the stock icon from the
		// image-assets URL, a value containing img/avatars is fetched relative to the base API
		// URL, and anything else is fetched relative to the asset URL. The string == operator
		// accepts null, so null is caught here before Contains is reached.
		if(roamingOwnerProfilePic == String.Empty || roamingOwnerProfilePic == null)
		{
			DebugDisplay.AddDebugText("CSR - PROFILE PICTURE IS NULL OR BLANK");
			// Reassigning the parameter only changes the file name passed to the import below; the
			// caller's value is untouched.
			roamingOwnerProfilePic = "user-avatar-default-icon.png";
			yield return StartCoroutine(ImportTextureFromFileName(roamingOwnerProfilePic));
			newClickSharedRoamingNotification.primaryIcon = SUPERHACKtexture;
		}
		else if (roamingOwnerProfilePic.Contains("img/avatars"))
		{
			DebugDisplay.AddDebugText("CSR - PROFILE PICTURE IS DEFAULT PROFILE PIC");
         	yield return StartCoroutine(ImportAvatarTextureFromBaseApi(roamingOwnerProfilePic));
            newClickSharedRoamingNotification.primaryIcon = SUPERHACKtexture;
		}
		else
		{
			DebugDisplay.AddDebugText("CSR - PROFILE PICTURE IS UNIQUE USER PIC");
			yield return StartCoroutine(ImportAvatarTextureFromFileName(roamingOwnerProfilePic));
            newClickSharedRoamingNotification.primaryIcon = SUPERHACKtexture;
		}      

        newClickSharedRoamingNotification.toFadeNotification = true;
    }

    // CREATE A RETURNING ROAMING CONNECTION NOTIFICATION
    public static void CreateConnectionNotification(string returnedRoamerSpeciesName, int sphereID, string visitedSphereOwnerName, string visitedSphereOwnerProfilePic, string curLocation, int timesClicked)
    {
        singleton._CreateConnectionNotification(returnedRoamerSpeciesName, sphereID, visitedSphereOwnerName, visitedSphereOwnerProfilePic, curLocation, timesClicked);
    }

    public void _CreateConnectionNotification(string returnedRoamerSpeciesName, int sphereID, string visitedSphereOwnerName, string visitedSphereOwnerProfilePic, string curLocation, int timesClicked)
    {
        StartCoroutine(_ReallyCreateConnectionNotification(returnedRoamerSpeciesName, sphereID, visitedSphereOwnerName, visitedSphereOwnerProfilePic, curLocation, timesClicked));
    }

    /// <summary>
    /// Loads two images, the environment image and the owner's picture, and applies the base layout
    /// only after both downloads. It then narrows the description to 557 - 108 - 25 - 78 = 346 so
    /// that it clears the icon.
    /// </summary>
    IEnumerator _ReallyCreateConnectionNotification(string returnedRoamerSpeciesName, int sphereID, string visitedSphereOwnerName, string visitedSphereOwnerProfilePic, string curLocation, int timesClicked)
    {
        NotificationObject newClickReturningRoamingSuccessNotification = CreateNotificationObject();

        newClickReturningRoamingSuccessNotification.type = NotificationType.Roaming;
        newClickReturningRoamingSuccessNotification.missionNumberRef = 4800;

		// The environment image path comes from the sphere data independently of the name switch
		// below. An unknown ID still gets whatever path GetRoamingImage returns.
		string environmentFilePath 	= 	SphereDataManager.GetRoamingImage(sphereID);
        string environmentName;
		
		// Maps sphere IDs to display names. An ID of 5 and any other unlisted ID fall to the
		// default, which logs the ID and uses a generic name.
		switch(sphereID)
		{
		  case 1:
		  	environmentName = "the Reef in Europe";
		  	break;
		  case 2:
		  	environmentName = "the Sandy in Asia";
		  	break;
		  case 3:
		  	environmentName = "the Open Water in Australia";
		  	break;
		  case 4:
		  	environmentName = "the Cliff in the Americas";
		  	break;
          case 6:
            environmentName = "the Coral Garden in Africa";
            break;
          case 7:
            environmentName = "the Deep in Antarctica";
            break;
		  default:
		  	DebugDisplay.AddDebugText("CONNECTION NOTIFICATION - NO VALID ENVIRONMENT ID FOUND = " + sphereID);
		  	environmentName = "elneDex";
		  	break;
		}

        newClickReturningRoamingSuccessNotification.titleText = "New Connection!";

        // The owner's name is kept in connectionProfileName and is also written into the
        // description text.
        newClickReturningRoamingSuccessNotification.connectionProfileName = visitedSphereOwnerName;

        // Builds the start of the sentence. With curLocation set, "Name" becomes "Name, located in
        // Place,"; a null curLocation leaves just the name.
        string user_info = visitedSphereOwnerName;

        if (curLocation != null)
        {
        	user_info = user_info + ", located in " + curLocation + ",";
        }

        // timesClicked includes the named owner: a value of 3 yields "... and 2 other people ...".
        // Zero or less matches neither branch, so the description is left unset.
        if (timesClicked == 1)
        {
            newClickReturningRoamingSuccessNotification.DescriptionText = user_info + " connected with your " + returnedRoamerSpeciesName + " as it roamed " + environmentName + "!";
        }
        else if (timesClicked > 1)
        {
            newClickReturningRoamingSuccessNotification.DescriptionText = user_info + " connected with your " + returnedRoamerSpeciesName + " and " + (timesClicked - 1) + " other people as it roamed " + environmentName + "!";
        }

        DebugDisplay.AddDebugText("ENVIRONMENT TEXT IMAGE FILE PATH = " + environmentFilePath);
        // The environment image goes into roamingConnectionIcon, which only this card fills. It is
        // copied before the profile download reuses the shared texture field.
        yield return StartCoroutine(ImportTextureFromFileName(environmentFilePath));
        newClickReturningRoamingSuccessNotification.roamingConnectionIcon = SUPERHACKtexture;

		// Same three-way picture choice as the shared-roaming card: empty or null uses the stock
		// icon, img/avatars paths use the base API URL, and anything else uses the asset URL.
		if(visitedSphereOwnerProfilePic == String.Empty || visitedSphereOwnerProfilePic == null)
		{
			DebugDisplay.AddDebugText("CN - PROFILE PICTURE IS BLANK");
			visitedSphereOwnerProfilePic = "user-avatar-default-icon.png";
			yield return StartCoroutine(ImportTextureFromFileName(visitedSphereOwnerProfilePic));
			newClickReturningRoamingSuccessNotification.primaryIcon = SUPERHACKtexture;
		}
		else if (visitedSphereOwnerProfilePic.Contains("img/avatars"))
		{
			DebugDisplay.AddDebugText("CN - PROFILE PICTURE IS DEFAULT PROFILE PIC");
         	yield return StartCoroutine(ImportAvatarTextureFromBaseApi(visitedSphereOwnerProfilePic));
            newClickReturningRoamingSuccessNotification.primaryIcon = SUPERHACKtexture;
		}
		else
		{
			DebugDisplay.AddDebugText("CN - PROFILE PICTURE IS UNIQUE PROFILE PIC");
			yield return StartCoroutine(ImportAvatarTextureFromFileName(visitedSphereOwnerProfilePic));
            newClickReturningRoamingSuccessNotification.primaryIcon = SUPERHACKtexture;
		}
        
        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newClickReturningRoamingSuccessNotification));

        // SOME VISUAL FORMATTING
        newClickReturningRoamingSuccessNotification.descripTextrecWidth = newClickReturningRoamingSuccessNotification.recWidth - newClickReturningRoamingSuccessNotification.descripTextrecOriginX - 25 - newClickReturningRoamingSuccessNotification.primIconrecWidth;

        newClickReturningRoamingSuccessNotification.toFadeNotification = true;
    }

    // CREATE A RETURNING ROAMING FAILURE NOTIFICATION
    public static void CreateClickReturningRoamingFailureNotification(string returnedRoamerSpeciesName)
    {
    	singleton._CreateClickReturningRoamingFailureNotification(returnedRoamerSpeciesName);
    }

    public void _CreateClickReturningRoamingFailureNotification(string returnedRoamerSpeciesName)
    {
        StartCoroutine(_ReallyCreateClickReturningRoamingFailureNotification(returnedRoamerSpeciesName));
    }

    /// <summary>
    /// Shows the species name as the title with a fixed send-again icon. The icon is downloaded
    /// before setup runs, and setup sets only backgroundImg, not primaryIcon, so the copied icon
    /// survives.
    /// </summary>
    IEnumerator _ReallyCreateClickReturningRoamingFailureNotification(string returnedRoamerSpeciesName)
    {
        NotificationObject newClickReturningRoamingFailureNotification = CreateNotificationObject();

        newClickReturningRoamingFailureNotification.type = NotificationType.Roaming;

        // created a mission number for this notification type, so that the name of the variant doesnt need to be passed in, as it is already packaged in the description
        newClickReturningRoamingFailureNotification.missionNumberRef = 46;

        string fishNameText = returnedRoamerSpeciesName;
        newClickReturningRoamingFailureNotification.titleText = fishNameText;
        newClickReturningRoamingFailureNotification.DescriptionText = "Send it out again!";
        yield return StartCoroutine(ImportTextureFromFileName("notification-primicon-roam-send.png"));
        newClickReturningRoamingFailureNotification.primaryIcon = SUPERHACKtexture;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newClickReturningRoamingFailureNotification));

        newClickReturningRoamingFailureNotification.toFadeNotification = true;
    }



    // CONNECTION NOTIFICATION (for walking up to a CW)
    public static void CreateConnectionWaldoNotification(bool displayEntranceNotification, bool isReturningCW, bool isConnectionRequest, bool isConnectedNotification, string profileName, string profilePicture, int friendid)
    {
        singleton._CreateConnectionWaldoNotification(displayEntranceNotification, isReturningCW, isConnectionRequest, isConnectedNotification, profileName, profilePicture, friendid);
    }

    public void _CreateConnectionWaldoNotification(bool displayEntranceNotification, bool isReturningCW, bool isConnectionRequest, bool isConnectedNotification, string profileName, string profilePicture, int friendid)
    {
        StartCoroutine(_ReallyCreateConnectionWaldoNotification(displayEntranceNotification, isReturningCW, isConnectionRequest, isConnectedNotification, profileName, profilePicture, friendid));
    }

    // CREATE NOTIFICATION THAT TELLS THE USER THEY CAN TAG THE CW
    IEnumerator _ReallyCreateConnectionWaldoNotification(bool displayEntranceNotification, bool isReturningCW, bool isConnectionRequest, bool isConnectedNotification, string profileName, string profilePicture, int friendid)
    {
        DebugDisplay.AddDebugText("CONNECTION NOTIFICATION CREATED FOR PROFILE NAME = " + profileName);

        NotificationObject newConnectionNotification = CreateNotificationObject();
        newConnectionNotification.connectionProfileName = profileName;
        newConnectionNotification.type = NotificationType.Tutorial;

        newConnectionNotification.missionNumberRef = 0;


        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newConnectionNotification));

        // some visual arrangement
        newConnectionNotification.titleTextrecOriginY = 10;
        // Overrides the base layout after setup: the title sits 10 from the top, and the icon sits
        // at x 35 instead of 15.
        newConnectionNotification.primIconrecOriginX = 35;

        // CREATE THE ENTRANCE NOTIFCATION
        if (displayEntranceNotification)
        {

            // isReturningCW only picks the wording. Both variants fade and use the same entrance
            // icon.
            if (isReturningCW)
            {
                newConnectionNotification.titleText = "Connection Request Returned!";
                newConnectionNotification.DescriptionText = "Find & Collect the Connection Waldo!";
            }
            else
            {
                
                // create a title and description for this notification
				newConnectionNotification.titleText = "Connection Request";
				newConnectionNotification.DescriptionText = "Find & Click on the Connection Waldo!";
            }
            
            // The entrance card fades out, while the request card below keeps toFadeNotification
            // false.
            newConnectionNotification.toFadeNotification = true;
                
            // create a background image for this notification
            yield return StartCoroutine(ImportTextureFromFileName("notification-primicon-connection-entrance.png"));
        }
        // CREATE THE IN PROGRESS NOTIFICATION
        else if (isConnectionRequest)
        {
            // setup notification containers for request acceptance layer
            newConnectionNotification.recHeight  = 256;
            // The title spans the full 557 width from x 0, and the icon sits at (50, 60) instead
            // of the base (15, 59.5).
            newConnectionNotification.recOriginY = CameraManager.ScreenHeight - 220;
            newConnectionNotification.titleTextrecOriginX = 0;
            newConnectionNotification.titleTextrecWidth = notificationBGWidth;

            newConnectionNotification.primIconrecOriginX = 50;   // to attempt to center the avatar image
            newConnectionNotification.primIconrecOriginY = 60;

            newConnectionNotification.type = NotificationType.Connection;
            // Only this branch stores friendid in missionNumberRef. No description text is set in
            // this branch, and toFadeNotification stays false.
            newConnectionNotification.missionNumberRef = friendid;
            
            // create a title and description for this notification
			newConnectionNotification.titleText = "Connect with " + profileName + "?";

            // The avatar texture is not copied here. The shared assignment after the branches
            // picks it up, which works because no other yield comes in between.
            yield return StartCoroutine(ImportAvatarTextureFromFileName(profilePicture));

            newConnectionNotification.toFadeNotification = false;
        }
        else if (isConnectedNotification) //final success connection layer
        {
            // setup notification containers for request acceptance layer
            newConnectionNotification.recHeight  = 256;
            newConnectionNotification.recOriginY = CameraManager.ScreenHeight - 220;
            newConnectionNotification.titleTextrecOriginX = 0;
            newConnectionNotification.titleTextrecWidth = notificationBGWidth;

            newConnectionNotification.primIconrecOriginX = 50;   // to attempt to center the avatar image
            newConnectionNotification.primIconrecOriginY = 60;

            newConnectionNotification.type = NotificationType.Connection;
            
            // create a title and description for this notification
			newConnectionNotification.titleText = profileName + " is a new friend!";
            // Mirrors the request layout but fades. It sets a confirmation description instead of
            // storing friendid.
            newConnectionNotification.DescriptionText = "Your spheres are connected!!" ;

            newConnectionNotification.toFadeNotification = true;

            yield return StartCoroutine(ImportAvatarTextureFromFileName(profilePicture));

            newConnectionNotification.toFadeNotification = true;
        }

        // Common tail for the branches: whichever texture the chosen branch downloaded last
        // becomes the icon.
        newConnectionNotification.primaryIcon = SUPERHACKtexture;
		newConnectionNotification.hasReward = false;
    }

     // CREATE SCORE NOTIFICATION
    public static void CreateScoreNotification(int scoreIncrease)
    {
        singleton._CreateScoreNotification(scoreIncrease);
    }

    public void _CreateScoreNotification(int scoreIncrease)
    {
        StartCoroutine(_ReallyCreateScoreNotification(scoreIncrease));
    }

    /// <summary>
    /// Shrinks the standard card into a small badge near the bottom edge that shows "+N". The base
    /// layout is applied first and then most of its fields are replaced.
    /// </summary>
    IEnumerator _ReallyCreateScoreNotification(int scoreIncrease)
    {
        NotificationObject newScoreNotification = CreateNotificationObject();

        newScoreNotification.type = NotificationType.ScoreIncrease;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newScoreNotification));

        // tweak the notification bg arrangement for the score notification
        newScoreNotification.recOriginX = 54.25f;
        newScoreNotification.recHeight  = 25f;
        // Y works out to ScreenHeight - 25 + 2.5, which is 22.5 above the bottom. The badge is 71
        // wide and 25 high.
        newScoreNotification.recOriginY = CameraManager.ScreenHeight - newScoreNotification.recHeight + 2.5f;
        newScoreNotification.recWidth  = 71;
        newScoreNotification.recHeight = 25;

        newScoreNotification.primIconrecWidth = 21f;
        newScoreNotification.primIconrecHeight = 20f;
        // The icon sits just left of the badge origin: 54.25 - 21 = 33.25.
        newScoreNotification.primIconrecOriginX = newScoreNotification.recOriginX - newScoreNotification.primIconrecWidth;
        newScoreNotification.primIconrecOriginY = 0;

        // create a background image for this notification
        yield return StartCoroutine(ImportTextureFromFileName("notification-score-bg.png"));
        // The score background download fills the primary icon, while backgroundImg keeps the thin
        // card background from setup.
        newScoreNotification.primaryIcon = SUPERHACKtexture;

        newScoreNotification.titleTextrecOriginX = 0;
        newScoreNotification.titleTextrecOriginY = 0;
        // The title fills the badge minus the icon: 71 - 21 = 50 wide and the full 25 high. A
        // scoreIncrease of 15 shows "+15".
        newScoreNotification.titleTextrecWidth = newScoreNotification.recWidth - newScoreNotification.primIconrecWidth;
        newScoreNotification.titleTextrecHeight = newScoreNotification.recHeight;
        newScoreNotification.titleText = "+" + scoreIncrease;
    }

    // CREATE LE RARE VARIANT NOTIFICATION
    public static void CreateLESpawnedNotification()
    {
        singleton._CreateLESpawnedNotification();
    }

    public void _CreateLESpawnedNotification()
    {
        StartCoroutine(_ReallyCreateLESpawnedNotification());
    }

    /// <summary>
    /// Replaces the base 78 by 78 icon with a 170 by 100 banner under the title and moves the
    /// description to the right of it.
    /// </summary>
    IEnumerator _ReallyCreateLESpawnedNotification()
    {
        NotificationObject newLESpawnedNotification = CreateNotificationObject();

        newLESpawnedNotification.type = NotificationType.LESpawned;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newLESpawnedNotification));

        // profile name text
        newLESpawnedNotification.titleText = "Limited Edition Fish!!";
        newLESpawnedNotification.DescriptionText = "A limited edition fish has entered this habitat! This is a rare occurance. Find it and tag it before it leaves!";

        newLESpawnedNotification.primIconrecWidth = 170;
        newLESpawnedNotification.primIconrecHeight = 100;
        newLESpawnedNotification.primIconrecOriginX = 15;
        // Icon Y is 15 + 40 + 5 = 60. The description starts at x 170 + 25 = 195, is 557 - 170 -
        // 15 - 15 - 10 = 347 wide, and is 189 - 60 = 129 tall.
        newLESpawnedNotification.primIconrecOriginY = newLESpawnedNotification.titleTextrecOriginY + newLESpawnedNotification.titleTextrecHeight + 5;
        newLESpawnedNotification.descripTextrecOriginX = newLESpawnedNotification.primIconrecWidth + 25;
        newLESpawnedNotification.descripTextrecOriginY = newLESpawnedNotification.primIconrecOriginY;
        newLESpawnedNotification.descripTextrecWidth = newLESpawnedNotification.recWidth - newLESpawnedNotification.primIconrecWidth - newLESpawnedNotification.primIconrecOriginX - 15 - 10;
        newLESpawnedNotification.descripTextrecHeight = newLESpawnedNotification.recHeight - newLESpawnedNotification.descripTextrecOriginY;

        // create a background image for this notification
        yield return StartCoroutine(ImportTextureFromFileName("notification-icon-LE-mystery-fish.png"));
        newLESpawnedNotification.primaryIcon = SUPERHACKtexture;

        newLESpawnedNotification.hasReward = false;
        
        newLESpawnedNotification.toFadeNotification = true;
    }

   // CREATE LE RARE COLLECTED NOTIFICATION
    public static void CreateLECollectedNotification(int collectedVariantID)
    {
        singleton._CreateLECollectedNotification(collectedVariantID);
    }

    void _CreateLECollectedNotification(int collectedVariantID)
    {
 		StartCoroutine(_ReallyCreateLECollectedNotification(collectedVariantID));
    }

    /// <summary>
    /// Same geometry as the limited-edition spawned card, but the picture is the collected
    /// variant's own image, fetched from the URL stored in the database.
    /// </summary>
    IEnumerator _ReallyCreateLECollectedNotification(int collectedVariantID)
    {
        NotificationObject newLECollectedNotification = singleton.CreateNotificationObject();

        newLECollectedNotification.type = NotificationType.LECollected;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newLECollectedNotification));

        // VISUAL FORMATTING
        newLECollectedNotification.titleText = "Congratulations!";
        newLECollectedNotification.primIconrecWidth = 170;
        newLECollectedNotification.primIconrecHeight = 100;
        newLECollectedNotification.primIconrecOriginX = 15;
        newLECollectedNotification.primIconrecOriginY = newLECollectedNotification.titleTextrecOriginY + newLECollectedNotification.titleTextrecHeight + 5;
        newLECollectedNotification.DescriptionText = "You tagged a Limited Edition fish! There are only a few available for purchase. Check out the store for more info.";
        // Gives x 15 + 170 + 10 = 195, which matches the spawned card's 170 + 25.
        newLECollectedNotification.descripTextrecOriginX = newLECollectedNotification.primIconrecOriginX + newLECollectedNotification.primIconrecWidth + 10;
        newLECollectedNotification.descripTextrecOriginY = newLECollectedNotification.primIconrecOriginY;
        newLECollectedNotification.descripTextrecWidth = newLECollectedNotification.recWidth - newLECollectedNotification.primIconrecWidth - newLECollectedNotification.primIconrecOriginX - 15 - 10;
        newLECollectedNotification.descripTextrecHeight = newLECollectedNotification.recHeight - newLECollectedNotification.descripTextrecOriginY;

        // get URL of LE variant image and replace wildcard with image dimensions that are expected.
        string variantImageURL = DatabaseManager.GetVariantImageURL(collectedVariantID);
        // The URL holds a %s size placeholder, and each occurrence becomes 170x100, the size of
        // the icon box above. A URL without %s is used unchanged.
        string finalVariantImageURL = variantImageURL.Replace("%s", "170x100");

        // The avatar importer appends the finished URL to the asset base URL.
        yield return StartCoroutine(ImportAvatarTextureFromFileName(finalVariantImageURL));
        newLECollectedNotification.primaryIcon = SUPERHACKtexture;

        newLECollectedNotification.hasReward = false;
    }


    // CREATE TUTORIAL MISSION NOTIFICATION
    public static void CreateTutorialMissionNotification(string missionTitle, string missionDescription, string missionIcon, bool fadeNotificationState, int missionNumber)
    {
        singleton._CreateTutorialMissionNotification(missionTitle, missionDescription, missionIcon, fadeNotificationState, missionNumber);
    }

    public void _CreateTutorialMissionNotification(string missionTitle, string missionDescription, string missionIcon, bool fadeNotificationState, int missionNumber)
    {
        StartCoroutine(_ReallyCreateTutorialMissionNotification(missionTitle, missionDescription, missionIcon, fadeNotificationState, missionNumber));
    }

    /// <summary>
    /// The title, description, icon file and fade flag all come from the caller, so a tutorial step
    /// can keep its card on screen by passing false.
    /// </summary>
    IEnumerator _ReallyCreateTutorialMissionNotification(string missionTitle, string missionDescription, string missionIcon, bool fadeNotificationState, int missionNumber)
    {
        PelranoLog.Ben("CREATING TUTORIAL MISSION");

        NotificationObject newTutorialMissionNotification = CreateNotificationObject();

        newTutorialMissionNotification.type = NotificationType.Tutorial;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newTutorialMissionNotification));

        // Add a mission number to the notification
        newTutorialMissionNotification.missionNumberRef = missionNumber;

        newTutorialMissionNotification.titleText = missionTitle;

        // replace the parameter with the correct sphere name
        string missionDescriptionNew = missionDescription.Replace("[SPHERENAME]", SphereDataManager.GetGeoLocationSphereName(SphereManager.GetCurrentSphere()));
        // Every [SPHERENAME] token is replaced with the location name of the current sphere. Text
        // without the token passes through unchanged.
        newTutorialMissionNotification.DescriptionText = missionDescriptionNew;

        // create a background image for this notification
        yield return StartCoroutine(ImportTextureFromFileName(missionIcon));
        newTutorialMissionNotification.primaryIcon = SUPERHACKtexture;

        newTutorialMissionNotification.hasReward = false;
        newTutorialMissionNotification.toFadeNotification = fadeNotificationState;

    }

     // CREATE MISSION ASSIGNED START NOTIFICATION
    public static void CreateMissionNotification(string missionTitle, string missionDescription, string iconFilename, int missionNumber)
    {
        singleton._CreateMissionNotification(missionTitle, missionDescription, iconFilename, missionNumber);
    }

    void _CreateMissionNotification(string missionTitle, string missionDescription, string iconFilename, int missionNumber)
    {
        StartCoroutine(_ReallyCreateMissionNotification(missionTitle, missionDescription, iconFilename, missionNumber));
    }

    /// <summary>
    /// Stacks the title, a wide centered icon and a one-line description vertically, instead of the
    /// side-by-side base layout.
    /// </summary>
    IEnumerator _ReallyCreateMissionNotification(string missionTitle, string missionDescription, string iconFilename, int missionNumber)
    {
        NotificationObject newMissionNotification = singleton.CreateNotificationObject();

        newMissionNotification.type = NotificationType.MissionAssigned;
        
        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newMissionNotification));

        // VISUAL FORMATTING FOR MISSION START NOTIFICATION
        newMissionNotification.missionNumberRef = missionNumber;
        newMissionNotification.titleTextrecOriginX = 0;
        newMissionNotification.titleTextrecOriginY = 15;
        newMissionNotification.titleTextrecWidth = newMissionNotification.recWidth - newMissionNotification.titleTextrecOriginX;
        newMissionNotification.titleTextrecHeight = 30;
        newMissionNotification.primIconrecWidth = 440;
        newMissionNotification.primIconrecHeight = 51;
        // (557 - 440) / 2 = 58.5. The icon Y is 15 + 30 + 20 = 65.
        newMissionNotification.primIconrecOriginX = (notificationBGWidth - newMissionNotification.primIconrecWidth) / 2;  // to attempt to center the icon
        newMissionNotification.primIconrecOriginY = newMissionNotification.titleTextrecOriginY + newMissionNotification.titleTextrecHeight + 20;
        newMissionNotification.descripTextrecOriginX = 11;
        // Description Y is 65 + 51 + 25 = 141. The width on the next line is 557 - 22 - 11 = 524,
        // starting from x 11.
        newMissionNotification.descripTextrecOriginY = newMissionNotification.primIconrecOriginY + newMissionNotification.primIconrecHeight + 25;
        newMissionNotification.descripTextrecWidth = notificationBGWidth - (newMissionNotification.descripTextrecOriginX * 2) - newMissionNotification.descripTextrecOriginX;
        newMissionNotification.descripTextrecHeight = 20;

        // create title and description for this notification
        newMissionNotification.titleText = missionTitle;

        // create a background image for this notification
        if (iconFilename != String.Empty)
        {
            // This branch runs only for a non-empty name. An empty icon name skips the download
            // and leaves primaryIcon unset.
            yield return StartCoroutine(ImportTextureFromFileName(iconFilename));
            newMissionNotification.primaryIcon = SUPERHACKtexture;
        }

        // The description is set after the icon download, so the card shows only its title until
        // the image arrives.
        newMissionNotification.DescriptionText = missionDescription;

        newMissionNotification.hasReward = false;
    }

    // CREATE AGENT COLLECTED NOTIFICATION
    public static void CreateAgentCollectedNotification(int collectedVariantID, int numCollected, string primaryIconFilename)
    {
        singleton._CreateAgentCollectedNotification(collectedVariantID, numCollected, primaryIconFilename);
    }

    void _CreateAgentCollectedNotification(int collectedVariantID, int numCollected, string primaryIconFilename)
    {
        StartCoroutine(_ReallyCreateAgentCollectedNotification(collectedVariantID, numCollected, primaryIconFilename));
    }

    /// <summary>
    /// The title names the variant from the database, and the description counts against a fixed
    /// five: numCollected 3 gives "You have tagged 3 out of 5 fish!".
    /// </summary>
    IEnumerator _ReallyCreateAgentCollectedNotification(int collectedVariantID, int numCollected, string primaryIconFilename)
    {
        PelranoLog.Ben("COLLECTED VARIANT ID: " + collectedVariantID);

        NotificationObject newAgentCollectedNotification = singleton.CreateNotificationObject();

        newAgentCollectedNotification.type = NotificationType.AgentCollected;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newAgentCollectedNotification));

        // formatting + text
        newAgentCollectedNotification.titleText = "You tagged " + DatabaseManager.GetVariantName(collectedVariantID);
        newAgentCollectedNotification.primIconrecWidth = 400;
        newAgentCollectedNotification.primIconrecHeight = 53;
        // (557 - 400) / 2 = 78.5, and Y is 15 + 40 + 5 = 60. The description sits 70 lower, at
        // 130, across the full width.
        newAgentCollectedNotification.primIconrecOriginX = (notificationBGWidth - newAgentCollectedNotification.primIconrecWidth) / 2;  // to attempt to center the avatar image
        newAgentCollectedNotification.primIconrecOriginY = newAgentCollectedNotification.titleTextrecOriginY + newAgentCollectedNotification.titleTextrecHeight + 5;
        newAgentCollectedNotification.DescriptionText = "You have tagged " + numCollected + " out of 5 fish!";
        newAgentCollectedNotification.descripTextrecOriginX = 0;
        newAgentCollectedNotification.descripTextrecOriginY = newAgentCollectedNotification.primIconrecOriginY + 70;
        newAgentCollectedNotification.descripTextrecWidth = notificationBGWidth;
        newAgentCollectedNotification.descripTextrecHeight = 20;

        // create a background image for this notification
        yield return StartCoroutine(ImportTextureFromFileName(primaryIconFilename));
        newAgentCollectedNotification.primaryIcon = SUPERHACKtexture;

        newAgentCollectedNotification.hasReward = false;
    }

    // CREATE AGENT COLLECTED ANOTHER VARIANT NOTIFICATION (not in set)
    public static void CreateAgentCollectedNotInCurrentSetNotification(int collectedVariantID, bool isPurchased)
    {
        singleton._CreateAgentCollectedNotInCurrentSetNotification(collectedVariantID, isPurchased);
    }

    void _CreateAgentCollectedNotInCurrentSetNotification(int collectedVariantID, bool isPurchased)
    {
        StartCoroutine(_ReallyCreateAgentCollectedNotInCurrentSetNotification(collectedVariantID, isPurchased));
    }


    /// <summary>
    /// The title wording depends on isPurchased: true gives "You purchased" plus the name, and
    /// false gives "You tagged another" plus the name. The picture is the variant image at size
    /// 170x100, drawn in a 100 by 100 box to the left of the text.
    /// </summary>
    IEnumerator _ReallyCreateAgentCollectedNotInCurrentSetNotification(int collectedVariantID, bool isPurchased)
    {

        DebugDisplay.AddDebugText("NEW COLLECTED VARIANT NOT IN CURRENT SET ID: " + collectedVariantID);

        NotificationObject newAgentCollectedNotInSetNotification = singleton.CreateNotificationObject();

        newAgentCollectedNotInSetNotification.type = NotificationType.AgentCollected;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newAgentCollectedNotInSetNotification));
		
		// Check whether variant was through purchase or not
		if (isPurchased == true)
		{
   	    	newAgentCollectedNotInSetNotification.titleText = "You purchased " + DatabaseManager.GetVariantName(collectedVariantID);
		}
		else
		{
   	    	newAgentCollectedNotInSetNotification.titleText = "You tagged another " + DatabaseManager.GetVariantName(collectedVariantID);
		}

    	newAgentCollectedNotInSetNotification.DescriptionText = "What an amazing species!";

        // get URL of LE variant image and replace wildcard with image dimensions that are expected.
        string variantImageURL = DatabaseManager.GetVariantImageURL(collectedVariantID);

        string finalVariantImageURL = variantImageURL.Replace("%s", "170x100");

        DebugDisplay.AddDebugText("VARIANT IMAGE URL POST REPLACE = " + finalVariantImageURL);

        // Downloaded before the rectangles below are set, so the card shows the base layout until
        // the image arrives and the layout switches.
        yield return StartCoroutine(ImportAvatarTextureFromFileName(finalVariantImageURL));
        newAgentCollectedNotInSetNotification.primaryIcon = SUPERHACKtexture;

        newAgentCollectedNotInSetNotification.primIconrecWidth = 100;
        newAgentCollectedNotInSetNotification.primIconrecHeight = 100;
        newAgentCollectedNotInSetNotification.primIconrecOriginX = 25;
        // (189 - 100) / 2 + 20 = 64.5.
        newAgentCollectedNotInSetNotification.primIconrecOriginY = (newAgentCollectedNotInSetNotification.recHeight - newAgentCollectedNotInSetNotification.primIconrecHeight) / 2 + 20;

        newAgentCollectedNotInSetNotification.descripTextrecOriginX = newAgentCollectedNotInSetNotification.primIconrecOriginX + newAgentCollectedNotInSetNotification.primIconrecWidth + 10;
        // The description runs from x 135: 557 - 135 - 40 = 382 wide.
        newAgentCollectedNotInSetNotification.descripTextrecWidth = newAgentCollectedNotInSetNotification.recWidth - newAgentCollectedNotInSetNotification.descripTextrecOriginX - 40;
        // The description starts just under the 40-high title and fills the rest of the card: 189
        // - 40 = 149 tall.
        newAgentCollectedNotInSetNotification.descripTextrecOriginY = newAgentCollectedNotInSetNotification.titleTextrecHeight;
        newAgentCollectedNotInSetNotification.descripTextrecHeight = newAgentCollectedNotInSetNotification.recHeight - newAgentCollectedNotInSetNotification.titleTextrecHeight;
    }

    // CREATE AGENT COLLECTED ANOTHER CONNECTION NOTIFICATION
    public static void CreateCollectedConnectionNotification(int numCollected, string primaryIconFilename)
    {
        singleton._CreateCollectedConnectionNotification(numCollected, primaryIconFilename);
    }

    void _CreateCollectedConnectionNotification(int numCollected, string primaryIconFilename)
    {
        StartCoroutine(_ReallyCreateCollectedConnectionNotification(numCollected, primaryIconFilename));
    }

    /// <summary>
    /// The icon download comes before the layout overrides. Every fixed number below replaces the
    /// base layout outright rather than adjusting it.
    /// </summary>
    IEnumerator _ReallyCreateCollectedConnectionNotification(int numCollected, string primaryIconFilename)
    {
        NotificationObject newCollectedConnectionNotification = singleton.CreateNotificationObject();

        newCollectedConnectionNotification.type = NotificationType.AgentCollected;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newCollectedConnectionNotification));

        // create a background image for this notification
        yield return StartCoroutine(ImportTextureFromFileName(primaryIconFilename));
        newCollectedConnectionNotification.primaryIcon = SUPERHACKtexture;

        // formatting + text
        newCollectedConnectionNotification.titleText = "You collected a Connection Waldo";
        newCollectedConnectionNotification.titleTextrecOriginX = 0;
        newCollectedConnectionNotification.titleTextrecOriginY = 10;
        newCollectedConnectionNotification.titleTextrecWidth = 440;
        newCollectedConnectionNotification.titleTextrecHeight = 20;
        // A numCollected of 2 gives "You have connected with 2/5 Players!".
        newCollectedConnectionNotification.DescriptionText = "You have connected with " + numCollected + "/5 Players!";
        newCollectedConnectionNotification.descripTextrecOriginX = 0;
        newCollectedConnectionNotification.descripTextrecOriginY = 25;
        newCollectedConnectionNotification.descripTextrecWidth = 500;
        newCollectedConnectionNotification.descripTextrecHeight = 20;
        newCollectedConnectionNotification.primIconrecOriginX = 0;
        newCollectedConnectionNotification.primIconrecOriginY = 35;
        newCollectedConnectionNotification.primIconrecWidth = 440;
        newCollectedConnectionNotification.primIconrecHeight = 51;

        newCollectedConnectionNotification.hasReward = false;
    }
    //CREATE MISSION COMPLETED SPECIES NOTIFICATION (FINAL NOTIFICATION FOR SETTING NAME S, N & O, C))
    public static void CreateMissionCompletedNotification(string missionCompletedTextName, string iconFilename, int missionNumber)
    {
        singleton._CreateMissionCompletedNotification(missionCompletedTextName, iconFilename, missionNumber);
    }

    void _CreateMissionCompletedNotification(string missionCompletedTextName, string iconFilename, int missionNumber)
    {
        StartCoroutine(_ReallyCreateMissionCompletedNotification(missionCompletedTextName, iconFilename, missionNumber));
    }

    /// <summary>
    /// Final card for a completed set. The caller's text has its "Tag the " wording removed before
    /// it is placed into a fixed sentence.
    /// </summary>
    IEnumerator _ReallyCreateMissionCompletedNotification(string missionCompletedTextName, string iconFilename, int missionNumber)
    {
        
        DebugDisplay.AddDebugText("MISSION COMPLETED NOTIFICATION SENT: #" + missionNumber);
    

       NotificationObject newMissionCompletedNotification = singleton.CreateNotificationObject();

        newMissionCompletedNotification.type = NotificationType.MissionCompleted;

        // SETUP NOTIFICATION ARRANGEMENT
        yield return StartCoroutine(SetupVisualArrangement(newMissionCompletedNotification));
       
        newMissionCompletedNotification.missionNumberRef = missionNumber;

        newMissionCompletedNotification.primIconrecWidth = 103;
        newMissionCompletedNotification.primIconrecHeight = 98;

        // Description X is 103 + 15 + 10 = 128, where 15 is the base icon X kept from setup. The
        // width on the next line is 557 - 128 - 15 = 414.
        newMissionCompletedNotification.descripTextrecOriginX = newMissionCompletedNotification.primIconrecWidth + newMissionCompletedNotification.primIconrecOriginX + 10;
        newMissionCompletedNotification.descripTextrecWidth = notificationBGWidth - newMissionCompletedNotification.descripTextrecOriginX - 15;


        newMissionCompletedNotification.titleText = "Set Complete!";

        // create a background image for this notification
        yield return StartCoroutine(ImportTextureFromFileName(iconFilename));
        newMissionCompletedNotification.primaryIcon = SUPERHACKtexture;

        // Removes every occurrence of "Tag the ", so "Tag the Reef Fish" becomes "Reef Fish" in
        // the sentence below.
        missionCompletedTextName = missionCompletedTextName.Replace("Tag the ", string.Empty);

        newMissionCompletedNotification.DescriptionText = "Great job completing " + missionCompletedTextName + "! Choose a fish you want to add to your collection and give it a name.";

        newMissionCompletedNotification.hasReward = false;
    }



    // SETUP THE GENERIC VISUAL ARRANGEMENT IN A NOTIFICATION OBJECT
    IEnumerator SetupVisualArrangement(NotificationObject newNotification)
    {
        // notification bg property
        newNotification.recWidth    = notificationBGWidth;
        // Every card starts at 557 by 189. Per-type code resizes it after this coroutine returns.
        newNotification.recHeight   = notificationBGHeight;

        // Centers the card horizontally: on a 1024-wide screen, X is (1024 - 557) / 2 = 233.5. Y
        // is a fixed 35.
        newNotification.recOriginX  =  (CameraManager.ScreenWidth - newNotification.recWidth)/ 2;
        newNotification.recOriginY  =  35;

        // title text properties
        newNotification.titleTextrecOriginX =  0;
        newNotification.titleTextrecOriginY =  15;
        // The title spans the card width, 557 with X at 0.
        newNotification.titleTextrecWidth   =  newNotification.recWidth - newNotification.titleTextrecOriginX;
        newNotification.titleTextrecHeight  =  40;

        // primary icon (top left) properties
        newNotification.primIconrecOriginX  = 15;
        // (189 - 40) / 2 - 15 = 59.5 with the default height.
        newNotification.primIconrecOriginY  = (newNotification.recHeight - 40) / 2 - 15;
        newNotification.primIconrecWidth    = 78;
        newNotification.primIconrecHeight   = 78;

        // description text properties
        newNotification.descripTextrecOriginX   =  newNotification.primIconrecWidth + 30;
        // With the defaults, the description sits at (108, 62.5) and is 557 - 108 - 40 = 409 wide
        // and 189 - 62.5 = 126.5 tall.
        newNotification.descripTextrecOriginY   =  newNotification.primIconrecOriginY + 3;
        newNotification.descripTextrecWidth     =  newNotification.recWidth - newNotification.descripTextrecOriginX - 40;
        newNotification.descripTextrecHeight    = newNotification.recHeight - newNotification.descripTextrecOriginY;

        // create a background image for this notification
        yield return StartCoroutine(ImportTextureFromFileName("notification-bg-thin.png"));
        // Assigned last, after the download. All layout fields are already set before the request
        // starts, but backgroundImg is filled only once the caller's yield on this coroutine
        // completes.
        newNotification.backgroundImg = SUPERHACKtexture;
    }





    // INITIAL CREATION  METHODS
    NotificationObject CreateNotificationObject()
    {
        // create the profile holding object
        GameObject newNotificationObject = (GameObject)Instantiate(NotificationObjectPrefabRef);
        // Returns null if the prefab lacks a NotificationObject, in which case the caller's first
        // field write throws.
        NotificationObject newNotification = newNotificationObject.GetComponent<NotificationObject>();
        return newNotification;
    }



    // FILE PATH CONSTRUCTION AND BINARY DOWNLOAD METHODS
    IEnumerator ImportAvatarTextureFromFileName(string fileName)
    {
        // Create filepath for api in the asset URL
        string fullImageFilePath = NetworkManager.apiBaseAssetURL + fileName;

		// Prefixes the asset base URL. Used for uploaded profile pictures and for the variant
		// image URLs from the database.
		DebugDisplay.AddDebugText("NM - FULL AVATAR FILEPATH = " + fullImageFilePath);

        // cache and request image via WWW
        WWW imageBundleRequest = new WWW(fullImageFilePath);
        // Suspends the calling coroutine until the request finishes, whether it succeeded or
        // failed.
        yield return imageBundleRequest;

        // verify network and avatar data
        if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath)) { SUPERHACKtexture = null; yield break; }

        // save to texture library
        SUPERHACKtexture = imageBundleRequest.texture;
    }

    /// <summary>
    /// Works like the asset-based importer but prefixes the base API URL. It is chosen for picture
    /// paths containing img/avatars.
    /// </summary>
    IEnumerator ImportAvatarTextureFromBaseApi(string fileName)
    {
        // Create filepath for api in the base URL
        string fullImageFilePath = NetworkManager.apiBaseURL + fileName;

		DebugDisplay.AddDebugText("NM - BASE API - FULL AVATAR FILEPATH = " + fullImageFilePath);

        // cache and request image via WWW
        WWW imageBundleRequest = new WWW(fullImageFilePath);
        yield return imageBundleRequest;

        // verify network and avatar data
        if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath)) { SUPERHACKtexture = null; yield break; }

        // save to texture library
        SUPERHACKtexture = imageBundleRequest.texture;
    }

    /// <summary>
    /// Prefixes the image-assets URL. Serves the fixed card art, the stock avatar, mission and
    /// collection icons, and the roaming environment image.
    /// </summary>
    IEnumerator ImportTextureFromFileName(string fileName)
    {
        // Create filepath for api in the image assets URL
        string fullImageFilePath = NetworkManager.apiImageAssetsURL + fileName;

        // cache and request image via WWW
        WWW imageBundleRequest = new WWW(fullImageFilePath);
        yield return imageBundleRequest;

        // verify network and avatar data
        if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath)) { SUPERHACKtexture = null; yield break; }

        // save to texture library
        SUPERHACKtexture = imageBundleRequest.texture;
    }

    /// <summary>
    /// Empty per-frame hook. All notification work runs in the coroutines above.
    /// </summary>
    void Update()
    {

    }
}
