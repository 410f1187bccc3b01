/*
 * Builds and draws a grid of travel buttons, one for each entry in SphereDataManager.sphereData
 * whose ID the switch maps to an image, except ID 3. Each button keeps owned and current flags
 * that follow the user. InitializeTravelButtonData rebuilds the list and moves the ID 5 entry to
 * the front. UpdateTravelButtonArray also runs on the user's OwnedSpheresChanged event and either
 * rebuilds or recounts ownership, while the travel and local lock/unlock methods change single
 * entries. Every static method goes through the singleton set in Awake, and DrawTravelButtons must
 * be called from inside a GUI pass.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUITravelWidget : GUIManagerBase {

  /// <summary>
  /// Assigned in Awake; every static method dereferences it, so calling one before an instance has
  /// woken throws.
  /// </summary>
  public static GUITravelWidget singleton;

  public GUISkin GUISkinRef;

  public bool isTravelDataLoaded = false;
  /// <summary>
  /// Running count of owned list entries; while it is 0 the draw pass overlays the loading text.
  /// </summary>
  public float spheresOwned = 0;

  /// <summary>
  /// Shared button size; rows are spaced travelHeight + 10 apart, so 57 with these defaults.
  /// </summary>
  public static float travelWidth = 46f;
  public static float travelHeight = 47f;

  public float travelBufferHorizontal = 3f;

  /// <summary>
  /// Compared with the list's Count in UpdateTravelButtonArray to decide between a full rebuild and
  /// an ownership recount.
  /// </summary>
  public float numTravelBtns;
  /// <summary>
  /// Column cap per row in the draw pass.
  /// </summary>
  public float numTravelBtnsPerRow;

  public float group2Width;
  public float group2Height;
  
  // level data
  public TravelButtonData selectedSphere;
  /// <summary>
  /// Y of the first button row; later rows step down from here.
  /// </summary>
  public float travelYPos;

  // loading booleans
  public bool isTravelButtonsLoading;

  // images
  public Texture2D cliffImg;
  public Texture2D coralGardenImg;
  public Texture2D coralReefImg;
  public Texture2D kelpImg;
  public Texture2D galleryImg;
  public Texture2D outerSeychelleImg;
  public Texture2D kermadecImg;
  public Texture2D sandyBottomImg;
  public Texture2D microbeImg;
  public Texture2D whaleHabitatImg;
  public Texture2D deepImg;
  public Texture2D currentLocationOverlay;

  // travel panel data
  List<TravelButtonData> travelButtonDataArray = new List<TravelButtonData>();

  // styles
  GUIStyle travelOwnedStyle;
  GUIStyle travelLockedStyle;
  GUIStyle textLoadingStyle;

  // contents
  GUIContent currentLocationOverlayContent;
  GUIContent loadingContent;

  private void Awake() {
    singleton = this;
    useGUILayout = false;
  }

  private void Start() {
    // Removed again in OnDestroy; both need UserManager.MyUser to be non-null at that point.
    UserManager.MyUser.OwnedSpheresChanged += UpdateTravelButtonArray;
    travelOwnedStyle = GUISkinRef.FindStyle("travel-owned");
    travelLockedStyle = GUISkinRef.FindStyle("travel-locked");
    textLoadingStyle = GUISkinRef.FindStyle("txt-loading");

    currentLocationOverlayContent = new GUIContent(currentLocationOverlay, "You are Here!");
    loadingContent = new GUIContent("Loading...");

    // Logs once now and registers so MemoryManager can trigger later logging.
    MemoryUsageLogging();
    MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
  }

  private void OnDestroy() {
    UserManager.MyUser.OwnedSpheresChanged -= UpdateTravelButtonArray;
    MemoryManager.MemoryTrackingDelegates -= MemoryUsageLogging;
  }


  private void MemoryUsageLogging() {
    MemoryManager.TrackArray("GUITravelWidget.travelButtonDataArray", 
                             travelButtonDataArray.Capacity,
                             travelButtonDataArray.Count);
  }


  public static void DrawTravelButtons() {
    singleton._DrawTravelButtons();
  }

  /// <summary>
  /// Lays buttons left to right and wraps rows. With numTravelBtnsPerRow = 4, the fifth button
  /// resets x to 0 and moves y to travelYPos + 57, and within a row x advances 46 + 3 = 49.
  /// </summary>
  void _DrawTravelButtons() {
    // Drawing is skipped entirely for this pass when JSEval returns true.
    if (ClientSettingsDataManager.JSEval("_DrawTravelButtons")) {
      return;
    }
    // Because of the break, buttons after the clicked one are not drawn in that GUI pass.
    TravelButtonData tempSelected = null; // i use this to not release the foreach while loop and cause an invalidop exception,
    bool needsDeselection = false;        // and i didn't want to resort to reverse FOR loops because, well they just plain suck

    int travelCounter = 1;
    float travelX = 0; // current X coordinate
    float travelY = travelYPos; // current Y coordinate step
    #region travel buttons
    foreach (TravelButtonData ti in singleton.travelButtonDataArray) {

      // Start a new row
      if (travelCounter > numTravelBtnsPerRow) {
        travelCounter = 1;
        travelX = 0f;
        travelY += travelHeight + 10;
      }

      // The icon is drawn first, so the transparent-content button or label drawn at the same rect
      // sits on top of it.
      GUI.DrawTexture( // draw icon no matter what locked state the world is in
        new Rect(travelX, travelY, travelWidth, travelHeight), ti.buttonImg);

      if (!isTravelButtonsLoading) { // if not loading show the real buttons
        if (ti.isOwned) {  // if owned, can we travel to current sphere
          // Clicking the current sphere's button does nothing; the overlay label marks it instead.
          if (ti.isCurrent) {
            if (GUI.Button(new Rect(travelX, travelY, travelWidth, travelHeight), 
                           GUIMasterManager.singleton.emptyContent, travelOwnedStyle)) { } // garaged world button
            GUI.Label(new Rect(travelX, travelY, travelWidth, travelHeight), currentLocationOverlayContent, GUIStyle.none);
            if (!GUIMasterManager.IsTooltipSetup()) {
              // The tooltip is placed just under the button, overlapping its bottom edge by 3
              // pixels.
              GUIMasterManager.SetupToolTip(travelX, travelY + travelHeight - 3f, travelWidth, "You are Here!");
            }
          }
          else {
            if (GUI.Button(new Rect(travelX, travelY, travelWidth, travelHeight), 
                           ti.tooltipContent, travelOwnedStyle)) {
              tempSelected = ti;
              needsDeselection = true;
              break;
            }
            if (!GUIMasterManager.IsTooltipSetup()) {
              GUIMasterManager.SetupToolTip(travelX, travelY + travelHeight - 3f, travelWidth, ti.tooltip);
            }
          } // end else
        }
        else { // try going to a new world

          if (GUI.Button(new Rect(travelX, travelY, travelWidth, travelHeight), 
                         ti.tooltipContent, travelLockedStyle)) {

            // A locked click sends non-pro users to the bundle panel with this sphere's ID. Pro
            // users go to the store: the whale sphere opens donation and any other ID opens its
            // item.
            if (!UserManager.MyUser.isProUser) {
              GUIStateManager.OpenBundlePanel();
              selectedSphere = ti;
              GUIBundlePurchasePrompt.habitatID = selectedSphere.ID;
            }
            else {
              if (ti.ID == (int)SphereIndex.WHALE) { // blue whale
                GUIStateManager.OpenStoreToDonate();
              }
              else {
                GUIStateManager.OpenStoreToSphereItem(ti.ID);
              }
            }
          }
          if (!GUIMasterManager.IsTooltipSetup()) {
            GUIMasterManager.SetupToolTip(travelX, travelY + travelHeight - 3f, travelWidth, ti.tooltip);
          }
        }
      }
      else { // loading mode

        // While loading, every button is drawn as a plain label in the locked style, so it takes
        // no clicks.
        GUI.Label(new Rect(travelX, travelY, travelWidth, travelHeight),
                  ti.tooltipContent, travelLockedStyle);

      } // end if-else loading


      travelX += travelWidth + travelBufferHorizontal; // increment;
      travelCounter++;
    } // end foreach

    // Covers the whole group area.
    if (isTravelButtonsLoading || spheresOwned == 0) {
      GUI.Label(new Rect(0, 0, group2Width, group2Height), loadingContent, textLoadingStyle); // loading text
    }

    if (needsDeselection) {

      // Runs only after a click on an owned, non-current button.
      AgentInteractionManager.PlayerReleasedClickOverTravelIcons();

      // Ownership, the loading flag and camera fade are checked again before travel, and travel is
      // skipped if any check fails.
      if (tempSelected != null && tempSelected.isOwned 
          && !isTravelButtonsLoading
          && !GUIMasterManager.IsCameraFadeActive()) {
        // The sphere ID is reported as a string.
        Metrics.Report(new string[]{"Travel", "MainUI", string.Empty+tempSelected.ID});
        GUIStateManager.TravelToSphere(tempSelected.ID);
      }

      needsDeselection = false; // consume
    }


    #endregion
  }

  /// <summary>
  /// Only sets the flag; rebuilds, recounts and the lock/unlock methods clear it again.
  /// </summary>
  public static void DrawTravelLoadingIcon() {
    singleton.isTravelButtonsLoading = true;
  }

  /// <summary>
  /// Resets the count and empties the list, trimming its capacity as well, so that
  /// _InitializeTravelButtonData can fill it from scratch.
  /// </summary>
  public static void InitializeTravelButtonData() {
    singleton.spheresOwned = 0;
    singleton.travelButtonDataArray.Clear();
    singleton.travelButtonDataArray.TrimExcess();
    singleton._InitializeTravelButtonData();
  }

  /// <summary>
  /// Fills the list from sphere data. Only IDs that the switch keeps are added, and for each one
  /// the ownership and current-sphere flags are read at the time of the call.
  /// </summary>
  void _InitializeTravelButtonData() {
    isTravelButtonsLoading = true;

    #region travel panel data
    // This stays a fresh instance that is never added unless an ID 5 sphere is found, and the
    // reorder below checks the list before moving it.
    TravelButtonData gallery = new TravelButtonData(); // i use this to reorder so gallery is always first

    foreach (SphereData s in SphereDataManager.sphereData) {
      Texture2D travelTx;
      string travelTooltip = string.Empty;
      bool drawTravel = true;
      TravelButtonData tt = new TravelButtonData();
      switch (s.sphereID) {
      case 1:
        travelTx = coralReefImg;
        travelTooltip = "Coral Reef";
        break;
      case 2:
        travelTx = sandyBottomImg;
        travelTooltip = "Sandy Bottom";
        break;
      case 3:
        travelTx = coralReefImg;
        travelTooltip = "Open Water";
        // ID 3 gets an image but is excluded, the same as any unlisted ID.
        drawTravel = false;
        break;
      case 4:
        travelTx = cliffImg;
        travelTooltip = "The Cliff";
        break;
      case 6:
        travelTx = coralGardenImg;
        travelTooltip = "Coral Garden";
        break;
      case 7:
        travelTx = deepImg;
        travelTooltip = "The Deep";
        break;
      case 8:
        travelTx = kermadecImg;
        travelTooltip = "Open Water";
        break;
      case 9:
        travelTx = outerSeychelleImg;
        travelTooltip = "Outer Seychelles";
        break;
      case 5:
        travelTx = galleryImg;
        travelTooltip = "My Habitat";
        break;
      case 10:
        travelTx = kelpImg;
        travelTooltip = "Kelp Bed";
        break;
      case 16:
        travelTx = microbeImg; 
        travelTooltip = "Micro";
        break;
      case 15:
        travelTx = whaleHabitatImg;
        travelTooltip = "Blue Whale";
        break;
      default:
        travelTx = coralReefImg;
        drawTravel = false;
        break;
      } // end switch

      if (drawTravel) {
        tt.ID = s.sphereID;
        tt.name = s.name;
        tt.buttonImg = travelTx;
        tt.tooltip = travelTooltip;
        // The button shows no text of its own; the name travels only as tooltip text.
        tt.tooltipContent = new GUIContent(string.Empty, travelTooltip);
        tt.isOwned = UserManager.MyUser.OwnsSphere(s.sphereID);
        if (tt.isOwned) {
          // Counts only added entries, so excluded spheres never affect spheresOwned.
          spheresOwned++;
        }
        if (SphereManager.GetCurrentSphere() == tt.ID) {
          tt.isCurrent = true;
        }
        else {
          tt.isCurrent = false;
        }
        if (tt.ID == 5) {
          gallery = tt;
        }
        travelButtonDataArray.Add(tt);
      }
    } // end foreach

    // reorder gallery
    if (travelButtonDataArray.Contains(gallery)) {
      travelButtonDataArray.Remove(gallery);
      travelButtonDataArray.Insert(0, gallery);
    }

    #endregion

    isTravelDataLoaded = true;
    isTravelButtonsLoading = false;
  }

  /// <summary>
  /// Marks the matching entry owned, counting it only if it was not owned before, except for an
  /// unowned whale sphere, which stays locked. The loop has no break, so every other entry has its
  /// current flag cleared.
  /// </summary>
  public static void UpdateTravelButtonArrayOnTravel(int sphere_id) {
    foreach (TravelButtonData b in singleton.travelButtonDataArray) {
      if (b.ID == sphere_id) {
        if (b.ID == (int)SphereIndex.WHALE && !UserManager.MyUser.OwnsSphere((int)SphereIndex.WHALE) && !b.isOwned) {
          b.isOwned = false;
        }
        else if (!b.isOwned) {
          singleton.spheresOwned++;
          b.isOwned = true;
        }
        // While visiting another user's gallery, no button is marked current.
        if (GUIStateManager.startVisitingUserGallery 
            && DynamicCritterManager.visitHabitatUserID != UserManager.MyUser.userID) { 
          b.isCurrent = false; 
        }
        else {
          b.isCurrent = true;
        }
      }
      else {
        if (b.isCurrent) { b.isCurrent = false; }
      }
    }
  }

  // Update local data for Travel Widget icon locked & owned state
  public static void UpdateTravelButtonArray() {
    // If the icon count doesn't match, rebuild the data.
    if (singleton.travelButtonDataArray.Count <singleton.numTravelBtns) {
      // An empty list goes straight to a rebuild; otherwise it is cleared first. For example, with
      // numTravelBtns = 11 and 10 entries, the list is rebuilt.
      if (singleton.travelButtonDataArray.Count >0) {
        singleton.spheresOwned = 0;
        singleton.travelButtonDataArray.Clear();
        singleton.travelButtonDataArray.TrimExcess();
      }
      singleton._InitializeTravelButtonData();
    }
    // Otherwise, scrape the existing data for new locked/unlocked
    else {
      // In the recount path, isCurrent is left alone and only ownership and the total are
      // refreshed.
      singleton.isTravelButtonsLoading = true;
      singleton.spheresOwned = 0;

      foreach (SphereData sp in SphereDataManager.sphereData) {
        // first check for a tw match
        foreach (TravelButtonData ti in singleton.travelButtonDataArray) {
          // Only the first entry with a matching ID is updated, and spheres with no entry are
          // skipped.
          if (ti.ID == sp.sphereID) {
            ti.isOwned = UserManager.MyUser.OwnsSphere(sp.sphereID); // update owned status
            if (ti.isOwned) { singleton.spheresOwned++; } // sum total owned
            break;
          }
        } // end inner foreach
      } // end outer foreach

      singleton.isTravelButtonsLoading = false;
    }

  } // end UpdateTravelButtonArray()

  /// <summary>
  /// Flips the first entry with a matching ID to owned and increments the count; if no entry
  /// matches, nothing changes.
  /// </summary>
  public static void LocalUnlockSphere(int sphere_id) {
    singleton.isTravelButtonsLoading = true;
    foreach (TravelButtonData b in singleton.travelButtonDataArray) {
      if (b.ID == sphere_id) {
        singleton.spheresOwned++;
        b.isOwned = true;
        PelranoLog.Ben("LOCAL-UNLOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
        PelranoLog.Ben("LOCAL-UNLOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
        PelranoLog.Ben("LOCAL-UNLOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
        break;
      }
    }
    singleton.isTravelButtonsLoading = false;
  }

  /// <summary>
  /// Mirrors LocalUnlockSphere: the first match is set unowned and the count goes down by one.
  /// </summary>
  public static void LocalLockSphere(int sphere_id) {
    singleton.isTravelButtonsLoading = true;
    foreach (TravelButtonData b in singleton.travelButtonDataArray) {
      if (b.ID == sphere_id) {
        singleton.spheresOwned--;
        b.isOwned = false;
        PelranoLog.Ben("LOCAL-LOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
        break;
      }
    }
    singleton.isTravelButtonsLoading = false;
  }
  
}
