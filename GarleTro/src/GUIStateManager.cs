using UnityEngine;
using System.Collections.Generic;

public delegate void InfoPanelOpenedDelegate();
public delegate void InfoPanelClosedDelegate();
public delegate void TravelToCinematicDelegate();

/// <summary>
/// Manages the logic of what can and can't be seen on the GUI and who is able to 'claim' an event that raises an action. 
/// </summary>
public class GUIStateManager : MonoBehaviour
{
    //---------------------------------------------------------
    // Tutorial
    private static bool _isTutorialActive = false;

    public static bool isTutorialActive
    {
        get { return _isTutorialActive; }
        set { _isTutorialActive = value; }
    }
    //---------------------------------------------------------

    public static BluActiveStateEnum BluActiveState;

    //link to what should happen when the fish android button is pressed
    public static TravelToCinematicDelegate TravelToCinematic;

    public static bool isLargeWebviewVisible;                       //whether or not the large page of the webview should be shown or not, used to block when clicking the fish
    public static bool isSmallWebviewVisible;                       //whether or not the small page of the webview should be shown or not, used to block when clicking the fish
    public static bool isFloatingPanelVisible;                      //whether or not the floating displayed for loading and help needs to be shown or not, used to block turning on fish - photo, about app settings, fb connect
    public static bool isMessageVisible;                            //whether or not the the message thing down bottom left needs to show 
    public static bool isSmallMessageVisible;                       //whether or not the small message thing down bottom left needs to show - this only
    public static bool hideMessage;                                 //whether our current message should actually be displayed or not (this allows us to have no message but keep info and elapsed time
    public static bool isUpdateMessageVisible;                      //whether or not the update instructions are visible, used to stop all other interaction so that they can only update away
    public static bool isErrorMessageVisible;                       //whether our main error message is visible, used to stop all other interactino so that they can try agan
    public static bool isInfoPanelVisible;                          //whether or not the info panel is shown on fish selection
    public static InfoPanelClosedDelegate InfoPanelClosed;          //subscribe to fire when the fish panel is closed
    public static InfoPanelOpenedDelegate InfoPanelOpened;          //subscribe to fire when the fish panel is opened

    public static bool isLoginPanelVisible;                         //is the gui showing the login panel
    public static bool isSignupPanelVisible;                        //is the gui showing the signup panel

    public static bool isPhotoPanelVisible;                         //is the gui showing the photo panel
    public static bool holdPhotoPanelOpenForLogin;
    public static bool isLevelUpPromptVisible;                      //is the level up prompt visible?

    //outside of sphere purchasing...
    public static bool isTravelingAfterSpherePurchase;              //during the prompt sequence, used for safety
    public static bool isOwnershipMomentForAGift;                   //has the player opened aquapedia after receiving a share gfit prompt - special css, logic, etc.

    //visiting user sphere
    public static bool isVisitingUserGallery;                       //player is in the process of visiting another players sphere contents
    public static bool startVisitingUserGallery;                    //for loading in a new habitat after the current habitat is unloaded - dont want this to run multiple times
    public static bool forceHideFishUIElements;                     //used for the photo graff...  
    public static bool isTravelingToComingSoonSphere;
    public static bool isInComingSoonSphere;
    
    /// <summary>
    /// These two were added to deal with recording the back end side of facebook flows where the user is unauthenticated. Increases conversion rate.
    /// </summary>
    public static bool forceCinematic;
    public static bool facebookConnectToEmailAttempt;

    public static bool socialVariantTagCreditsIncoming;

    public static bool isPurchaserBundlePrompt;
    public static List<int> messageActiveArray = new List<int>();

    void Start()
    {
        //default to normal
        BluActiveState = BluActiveStateEnum.Normal;
        
        MemoryUsageLogging();
        MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
    }

    static void MemoryUsageLogging()
    {
        MemoryManager.TrackArray("GUIStateManager.messageActiveArray", messageActiveArray.Capacity, messageActiveArray.Count);
    }

    /// <summary>
    /// Starts the click tutorial state.
    /// </summary>
    public static void StartClickTutorial()
    {
        BluActiveState = BluActiveStateEnum.GuestClickTutorial;
    }

    /// <summary>
    /// Stops the click tutorial.
    /// </summary>
    public static void StopClickTutorial()
    {
        BluActiveState = BluActiveStateEnum.Normal;
    }

    /// <summary>
    /// Opens the large or small webview.
    /// </summary>
    /// <param name="is_large">If set to <c>true</c> is large.</param>
    public static void OpenWebview(bool is_large)
    {
        
        // While an error or update message is showing nothing opens, so those messages keep
        // blocking other interaction until they are closed.
        if (isErrorMessageVisible == true || isUpdateMessageVisible == true)
        {
            //do nothing!
        }
        else
        {
            //open webview, hide message and close floating panels
            //isLargeWebviewVisible and isSmallWebview visible are independent
            if (is_large)
            {
                //large webview is almost always visible - except for narrow flows 
                isSmallWebviewVisible = false;
                isLargeWebviewVisible = true;
            }
            else
            {
                isSmallWebviewVisible = true;
                isLargeWebviewVisible = false;
            }

            // The info panel's messages are cleared before its flag drops, since the flag is what
            // CloseWebkitView checks to decide whether messages need removing.
            if (isInfoPanelVisible == true)
            {
                InfoPanelMessageManager.Singleton.RemoveMessages();
                isInfoPanelVisible = false;
            }
            if (isLoginPanelVisible == true || isSignupPanelVisible == true) 
            {
                CloseLoginSignupView();
            }          

            // The photo panel stays open only while login holds it open, the panel is still
            // showing, and the small view was requested; a large webview always closes the
            // floating panel.
            if (!holdPhotoPanelOpenForLogin || (isPhotoPanelVisible == false || isLargeWebviewVisible == true))
            {
                CloseFloatingPanel();
            }     

            // The message text is hidden rather than removed, so its logic and elapsed time keep
            // running underneath the webview.
            HideMessage();

            AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            HideLevelUpPrompt();
        }
    }

    //------------------------------------------------------------
    // Our public 'Open Store' button that is on the quick bar.
    public static void OpenStore()
    {
        OpenWebview(true);
		GUIGraffitiManager.OpenStore();
    }

    /// <summary>
    /// Opens the inventory. Public method triggered on quick nav button.
    /// </summary>
    public static void  OpenInventory()
    {
        OpenWebview(true);
        GUIGraffitiManager.OpenInventory();

        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
    }

    public static void OpenAndFocusLargeWebview(string js, string panel)
    {
        OpenWebview(true);
        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
        JSBridge.ExecuteJavascriptInPanel(panel, js);
        PanelManager.ShowPanel(panel);
    }


    /// <summary>
    /// Opens the tagging. Public method triggered on quick nav button.
    /// </summary>
    public static void OpenTagging()
    {
        OpenWebview(true);
        GUIGraffitiManager.OpenTagging();
        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
    }

    /// <summary>
    /// Opens the FAQ. Public method triggered on quick nav button.
    /// </summary>
    public static void OpenFAQ()
    {
        OpenWebview(true);
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.faq();");
        PanelManager.ShowPanel("Global");
    }

    /// <summary>
    /// Opens the credits. Public method triggered on quick nav button.
    /// </summary>
    public static void OpenCreditsPanel()
    {
        OpenWebview(true);
        GUIGraffitiManager.OpenCreditsPanel();
    }

    /// <summary>
    /// Opens the Connection Panel, also known as the BluNet Aquarium. Public method triggered on quick nav button.
    /// </summary>
    public static void OpenConnectionPanel()
    {
        OpenWebview(true);
        GUIGraffitiManager.OpenConnectionPanel();
    }

    /// <summary>
    /// Open store, scrolls to sphere specified by id. Called externally.
    /// </summary>
    /// <param name="id">The Sphere ID</param>
    public static void OpenStoreToSphereItem(int id = 0)
    {
        OpenWebview(true);

        // Zero or a negative id opens the sphere list without scrolling to an item; a positive id
        // is passed into the script call as the item to scroll to.
        if (id <= 0)
        {
            JSBridge.ExecuteJavascriptInPanel("Global", "panel.bluStoreSpheres( );");
        }
        else
        {
            JSBridge.ExecuteJavascriptInPanel("Global", "panel.bluStoreSpheres( " + id + " );");
        }

        PanelManager.ShowPanel("Global");
    }

    //go to bundle prompt directly
    public static void OpenStoreToUpgrade()
    {
        OpenWebview(true);
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.proBundle();");
        PanelManager.ShowPanel("Global");
    }

    public static void OpenStoreToDonate()
    {
        OpenWebview(true);
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.donate();");
        PanelManager.ShowPanel("Global");
    }

    /// <summary>
    /// Opens the login panel. This is called from the quicknav at the top of the screen when
    /// a user clicks the Account icon.
    /// </summary>
    public static void OpenLogin()
    {
        isLoginPanelVisible = true;
       
        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);

        GUILoginSignupPanel.StartDrawingLoginPanel(false);
    }

    /// <summary>
    /// Opens the signup panel. This is callede from "Account" button on quicknav.
    /// </summary>
    public static void OpenSignUp()
    {        
        isSignupPanelVisible = true;
      
        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);

        GUILoginSignupPanel.StartDrawingSignupPanel(false);
    }

    /// <summary>
    /// Opens the info panel. This is the float-up with fish stats.
    /// </summary>
    public static void OpenInfo()
    {
        if (!PanelManager.PanelIsLoaded("FishInfo"))
        {
            OpenPanelLoadingPanel();
        }

        // The callback runs once the panel has loaded, which may be later than this call; the
        // loading help panel opened above is closed by OpenWebview(false) inside it.
        PanelManager.WhenPanelIsLoaded("FishInfo", () => 
        {
            OpenWebview(false);

            isInfoPanelVisible = true;
            PanelManager.ShowPanel("FishInfo");

            // The delegate is null when nobody has subscribed, so it is checked before invoking.
            if (InfoPanelOpened != null)
            {
                InfoPanelOpened();
            }

        });


    }

    public static void OpenUtility()
    {
        PanelManager.ShowPanel("Utility");
    }

    //go to my profile
    public static void OpenUserSettings()
    {
        OpenWebview (true);

        JSBridge.ClickUserAvatar(UserManager.MyUser.userID);
        PanelManager.ShowPanel("Global");
    }
    
    /// <summary>
    /// Opens the user profile.
    /// </summary>
    /// <param name="user_guid_or_id">User GUID or ID.</param>
    public static void OpenUserProfile(string user_guid_or_id)
    {
        OpenWebview(true);

        JSBridge.ClickUserAvatar(user_guid_or_id);
        PanelManager.ShowPanel("Global");
    }
    
    public static void OpenUserProfile(int user_id)
    {
        OpenUserProfile(user_id.ToString());
    }

    public static void UpdateInfo(int new_var_id, int owned_userid, int variant_owned_id, bool first_time_click)
    {
        JSBridge.RaiseClickedVariant(new_var_id, variant_owned_id, owned_userid, first_time_click);
    }

    //-------------------------------------------------
    /// <summary>
    /// Opens the floating panel system.
    /// </summary>
    public static void OpenFloatingPanel()
    {
        // Same guard as OpenWebview: an error or update message blocks the floating panel from
        // opening.
        if(isErrorMessageVisible == true || isUpdateMessageVisible == true)
        {
            //do nothing!
        }
        else
        {
            isFloatingPanelVisible = true;
            // The floating panel and the webviews are not shown together, so opening one closes
            // the other and its flags.
            CloseWebkitView();
            HideMessage();
            AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            HideLevelUpPrompt();
        }
    }

    /// <summary>
    /// Opens the panel loading help panel.
    /// </summary>
    public static void OpenPanelLoadingPanel()
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupPanelLoadingHelpPanel();

    }

    public static void OpenFacebookConnectPanel(bool success)
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupFacebookConnectPanel(success);
    }

    /// <summary>
    /// Opens the about us panel. This is the help icon.
    /// </summary>
    public static void OpenAboutPanel()
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupAboutPanel();
    }

    /// <summary>
    /// Opens the credits help panel.
    /// </summary>
    public static void OpenCreditsHelpPanel()
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupCreditsHelpPanel();
    }

    /// <summary>
    /// Opens the photo panel.
    /// </summary>
    public static void ShowPhotoPanel()
    {
        // The UI is revealed first because TakePhoto hides it before the screenshot, and this
        // panel is shown after that.
        GUIMasterManager.RevealEntireUI();
        OpenFloatingPanel();
        GUIFloatingPanel.SetupPhotoPanel();
        forceHideFishUIElements = false;

        // This is set after OpenFloatingPanel because CloseWebkitView inside it does not touch it,
        // while CloseFloatingPanel resets it to false.
        isPhotoPanelVisible = true;
    }

    /// <summary>
    /// Opens the app settings panel.
    /// </summary>
    public static void OpenAppSettings()
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupSettingsPanel();
    }

    //-------------------------------------------------  
    /// <summary>
    /// Opens the invite panel
    /// </summary>
    public static void OpenInvite()
    {
        Metrics.Report(new string[] { "Invite", "InviteMainPanelOpen" });
        OpenWebview(true);
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.invite();");
        PanelManager.ShowPanel("Global");
    }

    //-------------------------------------------------
    /// <summary>
    /// When an issue occurs on it's own opens the error message and closes down all webpanels, and floating screens.
    /// </summary>
    public static void OpenErrorMessage()
    {
        //make sure no other panels are open, such as the happysockbox debug panel
        //by doing this, when the debug system crashes, the error message will show because no other panel is in the way.
        //important thing is to show the player that there was an error...if they get stuck, well then at least we know something was wrong - otherwise
        //they might just click away and think they got a permanent message - which is wrong! Much better to show the actual error then mask it with
        //another panel.

        CloseFloatingPanel();
        // The error flag is set last so that the close calls above cannot be blocked by it and no
        // panel sits over the error.
        CloseWebkitView();
        isErrorMessageVisible = true;
    }

    /// <summary>
    /// During fish purchase, this method opens the fish bundle panel or style purchase prompts, hiding all other UI components.
    /// </summary>
    //managed by the aquapedia webpanel..
    public static void OpenBundlePanel()
    {
        //hide all ui components and the other fish selecting panels
        CloseWebkitView();
        // The bundle prompt is drawn over nothing else, so both webview and floating panel are
        // closed before it starts.
        CloseFloatingPanel();

        GUIBundlePurchasePrompt.StartDrawingBundlePurchasePrompt();
        isPurchaserBundlePrompt = true;
    }

    /// <summary>
    /// Closes the bundle panel if it is open, then resest purchaser bundle varaible.
    /// </summary>
    public static void CloseBundlePanel()
    {
        GUIBundlePurchasePrompt.StopDrawingBundlePurchasePrompt();
        isPurchaserBundlePrompt = false;
    }
    //-------------------------------------------------

    /// <summary>
    /// Opens the update message.
    /// </summary>
    //this does not close down the webview - this happens through javascript
    public static void OpenUpdateMessage()
    {
        isUpdateMessageVisible = true;
    }

    //-------------------------------------------------

    /// <summary>
    /// Closes the floating panel, should hide all nested panels too.
    /// </summary>
    public static void CloseFloatingPanelWithAudio()
    {
        CloseFloatingPanel();
        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
    }

    public static void CloseFloatingPanel()
    {
        GUIFloatingPanel.CloseFloatingPanel();
        isFloatingPanelVisible = false;

        //if you have closed the photo panel, you are no longer in the photo panel frame
        isPhotoPanelVisible = false;


        // Undoes HideMessage, so a message hidden while the panel was open shows again.
        MakeMessageVisible();

        //for switching...if the level up popoup was visible, now it should be gone
        HideLevelUpPrompt();
    }

    //-------------------------------------------------
    /// <summary>
    /// Closes the fish select webview and flags all webview classes (fish - right, not fish left) as not visible for blocking purposes - so the fish can be clicked again
    /// </summary>
    public static void CloseWebkitViewWithAudio()
    {
        //WARNING! AquapediaView.CloseLargeAquapediaView relies on closing the panels with audio as an attempt to sync and show the close animation - the 
        //delay to wait for javascript caused the next message to pop up initially. To remove this line of code, it is highly recommended to just use CloseWebkitView
        //without audio.
        CloseWebkitView();
        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
    }

    public static void CloseWebkitView()
    {
        if (isInfoPanelVisible)
        {
            InfoPanelMessageManager.Singleton.RemoveMessages();
        }

        //this is a bug fix isntead of having the message show up again
        if (isLoginPanelVisible == true || isSignupPanelVisible == true)
        {
            // Stops the email sign-up pop-up so it does not reappear once the webview is gone.
            GUILoginSignupPanel.Singleton.StopDrawingEmailSignUpPopUp();
        }
        
        PanelManager.HidePanels();

        //moved out of javascript so that the other systems can rely on it...js is buggy....
        isLargeWebviewVisible = false;
        isSmallWebviewVisible = false;
        isSmallMessageVisible = false;
        isInfoPanelVisible = false;
        isLoginPanelVisible = false;
        isSignupPanelVisible = false;

        MakeMessageVisible();
        HideLevelUpPrompt();
    }

    public static void CloseLoginSignupView()
    {
        isLoginPanelVisible = false;
        isSignupPanelVisible = false;
        GUILoginSignupPanel.StopDrawingLoginSignupPanel();
    }
    //-------------------------------------------------
    /// <summary>
    /// Closes the error message, allows other elements to become active again.
    /// </summary>
    public static void CloseErrorMessage()
    {
        isErrorMessageVisible = false;    
    }
    //-------------------------------------------------
    /// <summary>
    /// Closes the update message allows other elements to become active again.
    /// </summary>
    public static void CloseUpdateMessage()
    {
        isUpdateMessageVisible = false;
    }

    //-------------------------------------------------
    /// <summary>
    /// Closes the fish panel on right hand side, for when the user is still on store but they de-select a selected fish.
    /// </summary>
    public static void CloseInfoPanel()
    {

        if (isInfoPanelVisible == true)
        {
            // Only closes the webview when the info panel is the one showing, so de-selecting a
            // fish leaves other open panels alone.
            CloseWebkitView();
        }
    }

    //-------------------------------------------------
    /// <summary>
    /// Close all floating and webview panels
    /// </summary>
    public static void CloseAllFloatingAndWebviewUI()
    {
        CloseFloatingPanel();
        CloseWebkitView();
    }
    //-------------------------------------------------
    /// <summary>
    /// Hides the level up prompt.
    /// </summary>
    //for when a json message is called on an already existing prompt.
    public static void HideLevelUpPrompt()
    {
        GUITutorialLevelUpPrompt.Hide();
    }

    //Handle an attempt to travel to some users sphere - set when the gui button is selected.
    public static void TravelToUserSphere(int user_id, string user_guid)
    {
        PelranoLog.Ben("TRAVEL TO USER SPHERE");

        // Ignored while the travel camera is active or when this user's gallery is already the
        // target, so repeated taps do not start a second trip.
        if (!CameraManager.IsInTravelCamera() && DynamicCritterManager.visitHabitatUserID != user_id)
        {
            PelranoLog.Ben("TRAVEL TO USER SPHERE - GOOGOGOGOGOGOGOG");
            CloseFloatingPanel();
            CloseWebkitView();
            GUIVisitingSphere.CloseVisitingSphereUI();

            //closed the dropdown so a new fetch is required
            DynamicCritterManager.visitHabitatUserID = user_id;
            DynamicCritterManager.visitHabitatUserGUID = user_guid;

            // The visiting flag is cleared and the start flag set, so gallery loading runs once
            // after the current habitat unloads.
            isVisitingUserGallery = false;
            startVisitingUserGallery = true;

            GUIVisitingSphere.SetupInfoPanel();
            GUIGraffitiManager.ExternalFadeEntireGUIOut();

            // Every user gallery is reached by travelling to the shared gallery base sphere; the
            // user id and guid set above pick whose contents load.
            GUIMasterManager.TravelToSphere(SphereDataManager.galleryBaseSphereID);
        }
        else
        {
            PelranoLog.Ben("TRAVEL TO USER SPHERE - FAIL - IS IN TRAVEL CAMERA AND/OR VISITHABITATUSERID IS THE SAME");
        }
    }

    //Handle an attempt to travel to some sphere - hooked to close the dropdown buttons
    public static void TravelToSphere(int sphere_id)
    {
		Log.Main.Trace ("Attempting to travel :: " + sphere_id + " :: " + CameraManager.IsInTravelCamera ());
        // Ignored while travelling or when this sphere is already the one being loaded.
        if (!CameraManager.IsInTravelCamera() && SphereManager.startLoadingSphereID != sphere_id)
        {
            // Leaving a user gallery resets the visit target to -1 and null so the next gallery
            // trip is not treated as a repeat.
            if (isVisitingUserGallery == true)
            {
                DynamicCritterManager.visitHabitatUserID = -1;
                DynamicCritterManager.visitHabitatUserGUID = null;

                startVisitingUserGallery = false;
                isVisitingUserGallery = false;
                
                GUIVisitingSphere.CloseVisitingSphereUI();
            }
            else if (SphereDataManager.IsSphereComingSoon(sphere_id))
            {
                GUIComingSoon.StartDrawingFrame(SphereDataManager.GetName(sphere_id));
                isTravelingToComingSoonSphere = true;
            }
            else if(isInComingSoonSphere)
            {
                GUIComingSoon.StopDrawingFrame();
            }
            else if(sphere_id == (int)SphereIndex.WHALE)
            {
                //because when traveling to whale sphere is not owned, instead show the cinematic
                if (!SphereDataManager.GetOwned(sphere_id) || forceCinematic ) 
                {
                    PelranoLog.Ben("TRAVELING TO WHALE CINEMATIC");
                    WMWhaleMigrationCinematic.playCinematic = true;
                }
            }
            // forceCinematic is consumed by every trip that gets past the guard, whether or not it
            // was used.
            forceCinematic = false;
            CloseFloatingPanel();
            CloseWebkitView();
            GUIGraffitiManager.ExternalFadeEntireGUIOut();
            GUIMasterManager.TravelToSphere(sphere_id);
        }
    }

    //-------------------------------------------------
    //triggers when you click the follow behind camera
    //from whyHiddenOnePuzzle.js
    /// <summary>
    /// Follows a random fish
    /// </summary>
    public static void FollowRandomFish()
    {
        //hide the tooltip of an already selected fish
        GUIGraffitiManager.RemoveVariantAndMakerInfo();

        //close the context panel
        //false = all variants, true = only unpurchased variants   
        CloseWebkitView();
        CameraManager.SwitchToTarget( SimManager.GetRandomCameraTarget(true, false), CameraType.FollowBehindCamera );
    }

    //-------------------------------------------------
    //clicking the camera changer
    //triggers when you click the follow behind camera
    //from whyHiddenOnePuzzle.js
    /// <summary>
    /// Goes to the next camera / critter
    /// </summary>
    public static void GotoNextCamera()
    {
        GUIGraffitiManager.RemoveVariantAndMakerInfo();
        CloseWebkitView();
        CameraManager.GotoNextCamera(true);
    }

    //-------------------------------------------------
    /// <summary>
    /// Takes the photo.
    /// </summary>
    public static void TakePhoto()
    {
        // The UI is hidden and fish UI forced off before the screenshot so none of it appears in
        // the photo.
        GUIMasterManager.HideEntireUI();
        CloseAllFloatingAndWebviewUI();
        forceHideFishUIElements = true;
        PhotoManager.TakeScreenshot();
    }

    //-------------------------------------------------
    /// <summary>
    /// Quits the app.
    /// </summary>
    public static void QuitApp()
    {
        // The quit is delayed by five frames rather than done at once.
        StartupObject.singleton.DelayedFrameQuit(5);
    }
    //-------------------------------------------------
    /// <summary>
    /// Checks whether other panels are open or not - this stops our of bound taps from doing other things in game.
    /// </summary>
    /// <returns></returns>
    public static bool DisableCastForPanels() 
    {
        // Returns true while any blocking overlay is up so taps do not reach the scene; the small
        // webview does not block here.
        if (isErrorMessageVisible == true || isFloatingPanelVisible == true || isLargeWebviewVisible == true || isMessageVisible == true || isUpdateMessageVisible == true)
        {
            return true;
        }
        return false;
    }

    //-------------------------------------------------
    /// <summary>
    /// Determines whether any non-update panel is open or not.
    /// </summary>
    /// <returns><c>true</c> if this instance non update panel is open; otherwise, <c>false</c>.</returns>
    public static bool IsAnyNonUpdatePanelOpen()
    {
        // Unlike DisableCastForPanels this ignores the update message and counts the small
        // webview.
        if (isErrorMessageVisible == true || isFloatingPanelVisible == true || isLargeWebviewVisible == true || isMessageVisible == true || isSmallWebviewVisible == true)
        {
            return true;
        }
        return false;
    }

    //-------------------------------------------------
    /// <summary>
    /// Hides the message - must be tied to a variable that will hide text in the gui message panel without removing the logic
    /// </summary>
    public static void HideMessage()
    {
        hideMessage = true;
    }

    /// <summary>
    /// Makes the message visible.
    /// </summary>
    public static void MakeMessageVisible()
    {
        hideMessage = false;
    }

    public static void MessageActivated(int message_id)
    {
        // Ids are added without a duplicate check, so the same id activated twice needs two
        // removals.
        messageActiveArray.Add(message_id);

        PelranoLog.Ben("GUISTATEMANAGER - ADDED " + message_id + " TO ARRAY");

        isMessageVisible = true;
    }

    public static void MessageRemoved(int message_id)
    {
        if (messageActiveArray.Contains(message_id))
        {
            // List.Remove drops only the first match, so one duplicate id stays in the list.
            messageActiveArray.Remove(message_id);

            PelranoLog.Ben("GUISTATEMANAGER - REMOVED " + message_id + " TO ARRAY");
        }

        // The message flag only clears once every activated id is removed; removing an unknown id
        // still rechecks the count.
        if (messageActiveArray.Count == 0)
        {
            isMessageVisible = false;
        }
        else
        {
            PelranoLog.Ben("GUISTATEMANAGER - MORE THAN ONE MESSAGE ACTIVE!!!!");
        }
    }

    public static void SmallMessageActivated()
    {
        isSmallMessageVisible = true;
    }

    public static void SmallMessageRemoved()
    {
        isSmallMessageVisible = false;
    }
}
