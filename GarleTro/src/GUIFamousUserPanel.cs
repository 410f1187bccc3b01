/*
 * Shows a centred tutorial panel that lists users fetched from the "celebrities" API, each with an
 * avatar, a flag and a follow toggle, plus skip and next buttons. Starting the panel fetches the
 * list once, then loads avatars one at a time, 0.6 seconds apart, by coroutine. Each texture is
 * written back into the shared famousUserArray hashtables, which the draw method reads every
 * frame. While drawn, the panel is hooked onto GUIMasterManager.Render and its rectangle is
 * registered with the click validator. Stopping fades it out and, two seconds later, removes both
 * and raises the destroyed delegate.
 */
using UnityEngine;
using System.Collections;

public delegate void FamousUserPanelStartedDelegate();
public delegate void FamousUserPanelDestroyedDelegate();

/**
 * Panel to explain how to follow users and then to advance to history
 **/

public class GUIFamousUserPanel : GUIManagerBase
{

    /// <summary>
    /// Set in Awake, so the last instance to wake wins; the static start and stop wrappers go
    /// through it and need Awake to have run first.
    /// </summary>
    private static GUIFamousUserPanel singleton;

    public GUISkin GUISkinRef;

    // Display Values
    public float defaultVertBuffer = 20;
    public float defaultHorizontalBuffer = 50;
    public float bgWidth;
    public float bgHeight;
    public float bgXPos;
    public float bgYPos;
    /// <summary>
    /// Computed on each start from the centred background position; the same Rect is passed to
    /// RemoveArea on stop, so it must not change while the panel is shown.
    /// </summary>
    Rect panelRect;
    GUIStyle bgStyle;

    public float titleYPos;
    public float titleWidth;
    public float titleHeight;
    public string titleTxt;
    GUIStyle titleStyle;

    public float userGroupXPos;
    public float userGroupYPos;
    public float userGroupWidth;
    public float userGroupHeight;
    public float userGroupVertBuffer;

    /// <summary>
    /// Divides the usable width into cells and sets where the grid wraps to a new row, so it must
    /// be positive.
    /// </summary>
    public int numCols;

    ArrayList famousUserArray;
    /// <summary>
    /// Position in famousUserArray of the next avatar to request; it is never reset, so a later
    /// start continues from where loading stopped.
    /// </summary>
    public int userLoadingIndex = 0;

    public float avatarXPos;
    public float avatarYPos;
    public float avatarWidth;
    public float avatarHeight;

    public float flagXPos;
    public float flagYPos;
    public float flagWidth;
    public float flagHeight;

    public float nicknameXPos;
    public float nicknameYPos;
    public float nicknameWidth;
    public float nicknameHeight;
    GUIStyle nicknameStyle;

    public float followXPos;
    public float followYPos;
    public float followWidth;
    public float followHeight;
    GUIStyle followStyle;

    public float followingWidth;
    public float followingHeight;
    GUIStyle followingStyle;

    public float controlGroupXPos;
    public float controlGroupYPos;
    public float controlGroupWidth;
    public float controlGroupHeight;

    public float nextWidth;
    public float nextHeight;
    public float nextXPos;
    public float nextYPos;
    /// <summary>
    /// Set by any follow click and not cleared by unfollowing; it alone enables the next button.
    /// </summary>
    public bool isFollowingFamousUser;
    GUIStyle nextStyle;
    GUIStyle nextInactiveStyle;

    public float skipWidth;
    public float skipHeight;
    public float skipXPos;
    public float skipYPos;
    GUIStyle skipStyle;

    public FamousUserPanelDestroyedDelegate FamousUserPanelDestroyed;
    public FamousUserPanelStartedDelegate FamousUserPanelStarted;
    /// <summary>
    /// Blocks a second fade-out and a second scheduled teardown while one is still pending.
    /// </summary>
    private bool isStopping = false;

    /**************
     * GETTERS - SETTERS
     */

    public static GUIFamousUserPanel Singleton { get {return singleton;} }

    /**************
     * INITIALIZE
     */

    void Awake()
    {
        singleton = this;
    }

    // Use this for initialization
    void Start()
    {
        // Panel chrome styles come from the graffiti manager's tutorial skin and per-user styles
        // from GUISkinRef, so GUIGraffitiManager's singleton must already exist.
        bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
        titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");

        nextStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next");
        nextInactiveStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next-inactive");
        skipStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("skip");

        nicknameStyle = GUISkinRef.FindStyle("txt-nickname");
        followStyle = GUISkinRef.FindStyle("follow");
        followingStyle = GUISkinRef.FindStyle("following");

        // Keeps the panel transparent until a start sets up the fade-in.
        famousUserPanelFader.alpha = 0f;
    }

    public void LoadUserData()
    {
        // Fetches only once; a non-empty list from an earlier start is reused together with its
        // loaded avatars.
        if (famousUserArray != null && famousUserArray.Count > 0) return;

        PelranoLog.Ben("GUIFamousUserPanel - LOAD USER DATA");

        HTTP.Request loadFamousUsers = new HTTP.Request("get",
                                                        NetworkManager.GetAPIURL("celebrities"));

        loadFamousUsers.Send((request) =>
        {
            // On a network error the callback exits and leaves famousUserArray null or empty, so
            // the next start requests it again.
            if (NetworkManager.Singleton.NetworkError(request)) return;

            famousUserArray = request.response.Array;

            if (famousUserArray == null)
            {
                Debug.LogWarning("Could not parse famous user reward data!");
                return;
            }

            // If flagImg doesnt exist, create one, so we don't get JS errors
            // Also add user flag textures if they don't exist
            foreach (Hashtable user in famousUserArray)
            {
                // Gives the draw code's casts default values to work with; follow starts false, so
                // the follow button shows first.
                if (user["avatarImg"] == null) user.Add("avatarImg", null);
                if (user["follow"] == null) user.Add("follow", false);
                if (user["flagImg"] == null) user.Add("flagImg", null);

                // Load image
                if (user["flagImg"] == null)
                {
                    // Makes sure the countrycode key exists before it is cast below.
                    if (!user.ContainsKey("countrycode"))
                    {
                        user.Add("countrycode", null);
                    }

                    string countrycode = (string)user["countrycode"];
                    if (countrycode != null && countrycode.Length > 0)
                    {
                        // Example: "FR" lowercases to "fr" and loads the texture "flags/fr"; "US"
                        // and "UM" get no texture and are drawn with the default flag image.
                        if (countrycode.ToLower() != "us" && countrycode.ToLower() != "um")
                            // don't load flags for US or empty flags
                            user["flagImg"] = ResourceTextures.GetTexture("flags/" + countrycode.ToLower());
                    }
                }
            }

            // Avatar loading begins only after every entry has its defaults and flag, starting at
            // userLoadingIndex.
            StartLoadingNextUserData();
        });
    }

    public void StartLoadingNextUserData()
    {
        PelranoLog.Ben("Famous User Panel - StartLoadingNextUserData");
        // Each call starts one avatar coroutine and schedules itself 0.6 s later, so requests are
        // staggered; the chain ends once the index reaches the list's end. With three users,
        // coroutines start at 0, 0.6 and 1.2 s, and the call at 1.8 s does nothing.
        if (userLoadingIndex < famousUserArray.Count)
        {
            StartCoroutine(LoadUserAvatar((Hashtable)famousUserArray[userLoadingIndex]));

            userLoadingIndex++;
            PelranoLog.Ben("LOAD StartLoadingNextUserData - LOADED MESSAGE INDEX AT = " + userLoadingIndex);
            TimingManager.setTimeout(.6f, () => // this is forcing a .6 sec gap in loading the messages.  Arbitrary number, whatever makes things pretti
            {
                StartLoadingNextUserData();
            });
        }
    }

    IEnumerator LoadUserAvatar(Hashtable user_data)
    {
        PelranoLog.Ben("LoadAvatarForClaimedReward - nickname =" + (string)user_data["nickname"]);


        string avatar_url = (string)user_data["avatar"];
        string fullImageFilePath;
        // A URL that starts with "http", in any case, is used as is; any other path is appended to
        // the API image assets URL.
        if (avatar_url.IndexOf("http", System.StringComparison.OrdinalIgnoreCase) == 0)
        {
            fullImageFilePath = avatar_url;
        }
        else
        {
            fullImageFilePath = NetworkManager.apiImageAssetsURL + avatar_url;
        }

        PelranoLog.Ben("LoadAvatarForClaimedReward - avatar image path =" + fullImageFilePath);

        WWW imageBundleRequest = new WWW(fullImageFilePath);

        yield return imageBundleRequest;
        // On error the user keeps a null avatarImg, and the draw code falls back to the default
        // avatar.
        if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath))
        {
            PelranoLog.Ben("GUIFamousUserPanel - LoadUserAvatar Avatar img load - NETWORK ERROR");
            yield break;
        }

        Texture2D avatar = imageBundleRequest.texture;

        // update the users array with the avatar
        foreach (Hashtable user_ref in famousUserArray)
        {
            // Matches by userid rather than by reference, so the texture lands on the entry in the
            // current array; the loop stops at the first match.
            if ((int)user_ref["userid"] == (int)user_data["userid"])
            {
                PelranoLog.Ben("FOUND CORRECT INVITE TO UPDATE REWARD INFO! = " + (int)user_data["userid"]);
                user_ref["avatarImg"] = avatar;
                break;
            }
        }
    }

    public static void StartDrawingFamousUserPanel()
    {
        singleton._StartDrawingFamousUserPanel();
    }

    public void _StartDrawingFamousUserPanel()
    {
        // A true result from JSEval skips the whole native start.
        if (ClientSettingsDataManager.JSEval("_StartDrawingFamousUserPanel")) return;

        PelranoLog.Ben("StartDrawingFamousUserPanel - START");
        LoadUserData();

        Metrics.Report("Tutorial", "FamousUserPanel", "Shown");

        // Centres the background, shifted down by the camera's vertical offset. Example: a
        // 1024x768 screen, a 600x400 panel and zero offset give (212, 184).
        bgXPos = CameraManager.ScreenWidth / 2 - (bgWidth / 2);
        bgYPos = CameraManager.ScreenHeight / 2 - (bgHeight / 2) + CameraManager.ScreenVOffset;

        panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);

        // The same rectangle is removed again in the delayed teardown on stop.
        AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
        Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

        if (FamousUserPanelStarted != null) FamousUserPanelStarted.Invoke();

        // Alpha restarts at 0 with a one-second fade-in that raises it toward 1.
        famousUserPanelFader.alpha = 0f;
        famousUserPanelFader.fadeInTime = 1f;  // Start Fade
        isStopping = false;
        // Each start adds one subscription and each completed stop removes one.
        GUIMasterManager.Render += DrawFamousUserPanel;
    }

    public static void StopDrawingFamousUserPanel()
    {
        singleton._StopDrawingFamousUserPanel();
    }

    public void _StopDrawingFamousUserPanel()
    {
        PelranoLog.Ben("FamousUserPanel - STOP");
        // Ignores repeated stop requests, such as skip clicked on consecutive frames, until the
        // teardown has run.
        if (isStopping) return;
        isStopping = true;

        famousUserPanelFader.alpha = 1f;
        famousUserPanelFader.fadeOutTime = 1f;  // Start Fade
        // Teardown waits 2 s, longer than the 1 s fade, so the panel keeps drawing until it is
        // fully transparent; the click area and render hook stay active during that time.
        TimingManager.setTimeout(2f, () =>
        {
            AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
            Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

            GUIMasterManager.Render -= DrawFamousUserPanel;
            isStopping = false;

            if (FamousUserPanelDestroyed != null) FamousUserPanelDestroyed.Invoke();
        });
    }

    void DrawFamousUserPanel()
    {
        if (ClientSettingsDataManager.JSEval("DrawFamousUserPanel")) return;

        // This is pretent the panel is a static size (or could even blow up bigger) and the rightside holds variations per msg
        // this way we know all our widths coming in


        titleWidth = bgWidth;
        // Layout is recomputed every frame from the public sizes; positions inside a user cell are
        // relative to that cell's group.
        titleYPos = defaultVertBuffer;

        userGroupYPos = titleYPos + titleHeight + defaultVertBuffer;
        // Example: bgWidth 650, buffer 50 and numCols 2 give cells 300 wide at x 50 and x 350.
        userGroupWidth = (bgWidth - defaultHorizontalBuffer) / numCols;
        userGroupHeight = avatarHeight;
        userGroupXPos = defaultHorizontalBuffer;

        avatarXPos = 0;
        avatarYPos = 0;

        // Pins the flag to the avatar's bottom-right corner, 4 pixels below its bottom edge.
        flagXPos = avatarXPos + avatarWidth - flagWidth;
        flagYPos = avatarYPos + avatarHeight - flagHeight + 4;

        followXPos = avatarXPos + avatarWidth + 10;
        followYPos = 10;

        nicknameXPos = avatarXPos + avatarWidth + 15;
        nicknameYPos = 0;
        nicknameHeight = avatarHeight;
        nicknameWidth = userGroupWidth - avatarXPos - avatarWidth;

        controlGroupYPos = bgHeight - controlGroupHeight;
        controlGroupXPos = 0;
        controlGroupWidth = bgWidth;

        skipXPos = 15;
        skipYPos = controlGroupHeight - skipHeight - 15;

        nextXPos = controlGroupWidth - nextWidth - 15;
        nextYPos = controlGroupHeight - nextHeight - 15;


        GUI.skin = GUISkinRef;

        // Tints everything drawn this frame with the fader's alpha.
        GUI.color = new Color(1.0f, 1.0f, 1.0f, famousUserPanelFader.alpha);

        // Every rect until the matching EndGroup is relative to the panel's top-left corner.
        GUI.BeginGroup(panelRect);

        GUI.Label(new Rect(0, 0, bgWidth, bgHeight), "", bgStyle);


        GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);

        // LOOP USERS LOOP HERE
        int currCol = 0;

        if (famousUserArray != null && famousUserArray.Count > 0)
        {
            foreach (Hashtable user in famousUserArray)
            {
                GUI.BeginGroup(new Rect(userGroupXPos, userGroupYPos, userGroupWidth, userGroupHeight));
                // A missing avatar or flag falls back to GUIMasterManager's default textures.
                GUI.DrawTexture(new Rect(avatarXPos, avatarYPos, avatarWidth, avatarHeight), (Texture2D)user["avatarImg"] != null ? (Texture2D)user["avatarImg"] : GUIMasterManager.singleton.defaultAvatar);
                GUI.DrawTexture(new Rect(flagXPos, flagYPos, flagWidth, flagHeight), (Texture2D)user["flagImg"] != null ? (Texture2D)user["flagImg"] : GUIMasterManager.singleton.defaultFlagImage);

                // FOLLOW <--> FOLLOWING BUTTON
                if (!(bool)user["follow"])
                {
                    //SHOW FOLLOW BUTTON
                    if (GUI.Button(new Rect(followXPos, followYPos, followWidth, followHeight), "", followStyle))
                    {
                        Metrics.Report("Tutorial", "FamousUserPanel", "FollowedFamousUser");

                        // The local follow state flips at once; the request below is sent without
                        // a callback.
                        user["follow"] = true;
                        isFollowingFamousUser = true;

                        // Instant connection
                        Hashtable connectParameters = new Hashtable();
                        // The user's id goes in the otheruserid parameter; POST follows here, and
                        // DELETE in the other branch unfollows.
                        connectParameters.Add("otheruserid", ((int)user["userid"]).ToString());
                        HTTP.Request userConnection = new HTTP.Request("post", NetworkManager.GetAPIURL("user", "connection", null, connectParameters));
                        userConnection.Send();

                    }
                }
                else
                {

                    // SHOW FOLLOWING BUTTON
                    if (GUI.Button(new Rect(followXPos, followYPos, followingWidth, followingHeight), "", followingStyle))
                    {

                        Metrics.Report("Tutorial", "FamousUserPanel", "UnfollowedFamousUser");

                        user["follow"] = false;

                        // Instant connection
                        Hashtable connectParameters = new Hashtable();
                        connectParameters.Add("otheruserid", ((int)user["userid"]).ToString());
                        HTTP.Request userUnConnection = new HTTP.Request("delete", NetworkManager.GetAPIURL("user", "connection", null, connectParameters));
                        userUnConnection.Send();
                    }
                }

                GUI.Label(new Rect(nicknameXPos, nicknameYPos, nicknameWidth, nicknameHeight), (string)user["nickname"] != null ? (string)user["nickname"] : "User", nicknameStyle);



                GUI.EndGroup();

                currCol++;
                // After numCols cells, x returns to the left buffer and y moves down by one cell
                // height plus the vertical buffer. Example with two columns, avatarHeight 80 and
                // buffer 20: the third user starts 100 pixels below the first.
                if (currCol >= numCols)
                {
                    currCol = 0;
                    userGroupXPos = defaultHorizontalBuffer; // xPos resets to the left
                    userGroupYPos = userGroupYPos + userGroupHeight + defaultVertBuffer; //yPos goes down a bit
                }
                else userGroupXPos = userGroupXPos + userGroupWidth; //xPos goes right

            }
        }

        // Anchored to the bottom of the panel across its full width; skip sits at the left and
        // next at the right, each with a 15 pixel margin.
        GUI.BeginGroup(new Rect(controlGroupXPos, controlGroupYPos, controlGroupWidth, controlGroupHeight));

        // SKIP BUTTON
        if (GUI.Button(new Rect(skipXPos, skipYPos, skipWidth, skipHeight), "", skipStyle))
        {
            PelranoLog.Ben("GUIFAMOUSUSER - SKIP THIS PANEL!");
            StopDrawingFamousUserPanel();

            Metrics.Report("Tutorial", "FamousUserPanel", "Skipped");
        }

        // NEXT BUTTON
        if (isFollowingFamousUser)
        {
            // Next is clickable only after a follow; otherwise an inactive label is drawn in its
            // place.
            if (GUI.Button(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), "", nextStyle))
            {
                PelranoLog.Ben("GUIFAMOUSUSER - FOLLOWING USERS!!! NEXT PANEL PLEASE!!");
                StopDrawingFamousUserPanel();

                Metrics.Report("Tutorial", "FamousUserPanel", "Next");
            }
        }
        else
        {
            GUI.Label(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), "", nextInactiveStyle);
        }

        GUI.EndGroup();

        // Closes the panel group opened before the background; BeginGroup and EndGroup calls must
        // stay balanced.
        GUI.EndGroup();

    }
}
