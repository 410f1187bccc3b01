/*
 * Keeps a static registry of named web panels, shows at most one at a time and resizes them to the
 * screen. InitDefaultPanels must run first. It creates or reuses a hidden 256x256 browser view,
 * finds the Global, FishInfo, Utility and Signup panel objects in the scene, hooks their show, hide and
 * close events, and registers them. LoginAndReload then loads the session URL with the auth token
 * in that hidden view, and when that load finishes, Load is called on every registered panel.
 * WhenPanelIsLoaded polls until a named panel reports itself loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Galnenix;

public delegate void LoginCompleteDelegate();

// This can be used for load complete, login complete, etc.
public class PanelManager
{
    private static Log log = Log.GetLog(typeof(PanelManager).FullName);
    private static GameObject hiddenViewObject = null;
    private static UWKView hiddenView = null;

    // Tracks panel objects
    private static Hashtable panels = new Hashtable();
    public static LoginCompleteDelegate LoginComplete;

    public static GenericDelegate DefaultPanelsInitialized;

    /// <summary>
    /// Set only by InitDefaultPanels; until then PanelsAreReady and PanelIsReady return false.
    /// </summary>
    public static bool Initialized = false;

    public static bool PanelIsVisible()
    {
        foreach (Panel p in panels.Values)
        {
            if (p.view.Visible)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only panels flagged linkToPersonalPanelWidth are touched. Example with a 2400x1200 screen
    /// and baseOffset plus headerHeight of 40: width becomes 1200, then is clamped to 1024; with
    /// the height link set and a screen at least 1024 tall, height becomes 984; the last clamp
    /// keeps height at most 984.
    /// </summary>
    public static void UpdatePersonalPanelSize()
    {
        PelranoLog.Ben("UPDATE PERSONAL PANEL SIZES!!!!!");
        foreach (Panel p in panels.Values)
        {
            if (p.view.linkToPersonalPanelWidth)
            {
                int headerHeight = p.view.baseOffset + p.view.headerHeight;
                // The whole resize is skipped when the width already equals half the screen, so a
                // change in screen height alone does not resize.
                if (p.view.Width != CameraManager.ScreenWidth / 2)
                {
                    p.view.Width = CameraManager.ScreenWidth / 2;

                    if (p.view.linkToPersonalPanelHeight && CameraManager.ScreenHeight >= 1024)
                    {
                        p.view.Height = 1024 - headerHeight;
                    }
                    else if (p.view.Height > CameraManager.ScreenHeight - headerHeight)
                    {
                        p.view.Height = CameraManager.ScreenHeight - headerHeight;
                    }

                    if (p.view.Width >= 1024) { p.view.Width = 1024; }
                    if (p.view.Height >= 1024 - headerHeight) { p.view.Height = 1024 - headerHeight; }
                    // Sizes are settled on the wrapper first and only then copied to the inner
                    // view.
                    p.view.View.Width = p.view.Width;
                    p.view.View.Height = p.view.Height;
                }
            }
        }
    }

    public static bool IsLargePanelVisible()
    {
        if (GUIStateManager.isLargeWebviewVisible)
        {
            return true;
        }
        return false;
    }


    public static void HidePanels()
    {
        foreach (Panel p in panels.Values)
        {

            p.view.Visible = false;
            if (p.Loaded)
            {
                p.view.View.Active = false;
            }
        }
    }

    public static void PanelWasDrawn(WebBrowserView view)
    {
        // Unsubscribes itself, so the panel is brought to front only on the first draw after each
        // ShowPanel.
        view.WindowWasDrawn -= PanelWasDrawn;
        view.View.BringToFront();
    }

    public static void ShowPanel(string panelName)
    {
        if (!panels.ContainsKey(panelName))
        {
            throw new Exception("No such panel:" + panelName);
        }

        // Returning early also keeps PanelWasDrawn from being subscribed twice.
        if (((Panel)panels[panelName]).view.Visible)
        {
            return;
        }

        // Hides every panel, this one included, before showing the requested one.
        HidePanels();
        ((Panel)panels[panelName]).view.WindowWasDrawn += PanelWasDrawn ;
        ((Panel)panels[panelName]).view.View.Active = true;
        ((Panel)panels[panelName]).view.Visible = true;
    }

    public static void AddPanel(string panelName, WebBrowserView view, string defaultUrl)
    {
        panels.Add(panelName, new Panel(defaultUrl, view));
    }

    public static Panel GetPanel(string panelName)
    {
        return panels.ContainsKey(panelName) ? (Panel) panels[panelName] : null;
    }

    public static bool IsVisible(string panelName)
    {
        return panels.ContainsKey(panelName) && ((Panel)panels[panelName]).view.Visible;
    }

    public static Hashtable GetPanels()
    {
        // Returns the live table, so changes made by a caller change the registry itself.
        return panels;
    }

    static void OnWindowShown(Rect rect)
    {
        // Adds the window's rect to the click validator on the GUI layer; OnWindowHidden removes
        // the same rect when the window hides.
        AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, (int) AISpriteLayer.GUI, rect));
    }

    static void OnWindowHidden(Rect rect)
    {
        AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
    }

    static void OnCloseButtonClicked()
    {
        GUIStateManager.CloseWebkitViewWithAudio();
    }

    public static void InitDefaultPanels()
    {
        log.Trace("Initializing default panels.");
        hiddenViewObject = GameObject.Find("PanelManager");

        if (hiddenViewObject == null)
        {
            hiddenViewObject = new GameObject("PanelManager");
        }

        // Reuses an existing component; the settings below are applied only to a newly added one.
        hiddenView = hiddenViewObject.GetComponent<UWKView>();

        if (hiddenView == null)
        {
            hiddenView = hiddenViewObject.AddComponent<UWKView>();
            hiddenView.Name = "HiddenView";
            hiddenView.Width = 256;
            hiddenView.Height = 256;
            hiddenView.SmartRects = true;
            hiddenView.URL = String.Empty;
            hiddenView.Active = false;
        }
        
        Dictionary<string, string> defaultPanelURLs = new Dictionary<string, string>();
		
		defaultPanelURLs["Global"] = NetworkManager.GetAPIURL("panels", "global", null, null);
        defaultPanelURLs["FishInfo"] = NetworkManager.GetAPIURL("panels", "info", null, null);
        defaultPanelURLs["Utility"] = NetworkManager.GetAPIURL("panels", "utility", null, null);
        defaultPanelURLs["Signup"] = NetworkManager.GetAPIURL("panels", "signup", null, null);

        Debug.Log("GLOBAL PANEL URL " + defaultPanelURLs["Global"]);
        Debug.Log("FishInfo PANEL URL " + defaultPanelURLs["FishInfo"]);
        Debug.Log("Utility PANEL URL " + defaultPanelURLs["Utility"]);

        foreach (KeyValuePair<string, string> kvp in defaultPanelURLs)
        {
            // Scene objects are looked up as key plus "Panel", such as "GlobalPanel". A missing
            // object or component logs a warning and the panel is never registered, so ShowPanel
            // throws and GetPanel returns null for that name.
            GameObject panelGameObject = GameObject.Find(kvp.Key + "Panel");

            if (panelGameObject == null)
            {
                log.Warning("Could not locate a panel game object with name: " + kvp.Key + "Panel");
                continue;
            }

            WebBrowserView view = panelGameObject.GetComponent<WebBrowserView>();

            if (view == null)
            {
                log.Warning("Panel game object " + kvp.Key + "Panel has no WebBrowserView component!");
                continue;
            }

            view.WindowShown += OnWindowShown;
            view.WindowHidden += OnWindowHidden;
            view.CloseButtonClicked += OnCloseButtonClicked;

            AddPanel(kvp.Key, view, kvp.Value);
        }

        // Set even when some panels were skipped above.
        Initialized = true;
        if (DefaultPanelsInitialized != null) { DefaultPanelsInitialized(); }
    }

    public static void LoadAllPanels()
    {
        log.Trace("Loading all panels...");

        foreach (Panel p in panels.Values)
        {
            log.Debug("Loading panel with url: " + p.defaultUrl);
            p.Load();
        }
    }

    private static void LoginFinished(UWKView view)
    {
        log.Trace("LoginFinished");
        // Detaches first so that later loads in the hidden view do not reload every panel again.
        hiddenView.LoadFinished -= LoginFinished;
        hiddenView.Active = false;

        LoadAllPanels();
    }

    public static void LoginAndReload()
    {
        // Only a hashed form of the token is logged; the raw token goes into the query string
        // below.
        log.Trace("Logging in in UWK with (hashed) authtoken: '" +
            StartupObject.SafelyEnhash( UserManager.MyUser.authtoken ) + "'" );

        // On a missing or invalid hidden view this returns without loading anything, so the panels
        // are never loaded.
        if (hiddenView == null || !hiddenView.Valid)
        {
            log.Error("hiddenView is null or invalid!");
            return;
        }

        hiddenView.Active = true;
        // Subscribed before LoadURL so the finish event cannot be missed.
        hiddenView.LoadFinished += LoginFinished;
        hiddenView.LoadURL(NetworkManager.GetAPIURL("session", null, null, null) + "?authtoken=" + UserManager.MyUser.authtoken);
    }

    public static bool PanelsAreReady()
    {
        if (!Initialized || hiddenView == null || !hiddenView.Valid)
        {
            return false;
        }

        // With no panels registered this returns true once initialization has run.
        foreach(Panel panel in panels.Values)
        {
            if (!panel.view.View.Valid)
            {
                return false;
            }
        }

        return true;
    }

    public static bool PanelIsReady(string panelname)
    {
        // The name is checked before initialization, so before InitDefaultPanels every name is
        // unknown and this throws.
        if (!panels.ContainsKey(panelname))
        {
            throw new Exception("PanelsAreReady::No such panel:" + panelname);
        }

        if (!Initialized || hiddenView == null || !hiddenView.Valid)
        {
            return false;
        }

        Panel panel = (Panel)panels[panelname];
        if (!panel.view.View.Valid)
        {
            return false;
        }
        

        return true;
    }

    public static bool PanelIsLoaded(string panelname)
    {
        // PanelIsReady throws for an unknown name, so this method does too.
        if (!PanelIsReady(panelname))
        {
            return false;
        }
        Panel panel = (Panel)panels[panelname];
        
        if (!panel.Loaded)
        {
            return false;
        }

        return true;
    }

    //calls back when the given panel is fully loaded, or immediately if it is already loaded
    public static void WhenPanelIsLoaded(string panelname, System.Action callback)
    {
        // An unknown name throws on this first call, before any timer is set.
        if (PanelIsLoaded(panelname))
        {
            callback();
        }
        else
        {
            // Retries every 0.1 seconds with no limit until the panel reports Loaded.
            TimingManager.setTimeout(0.1f, () => { WhenPanelIsLoaded(panelname, callback); });
        }
    }
}
