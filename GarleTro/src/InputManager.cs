/*
 * Tracks input state once per frame: idle timers for keys and mouse, a one-frame space-bar flag, a
 * keyboard gate that raises enable and disable events, and the debug-key unlock. InitInput must
 * run before the first UpdateInput so that the mouse comparison starts from the current position.
 * UpdateInput needs the frame's delta time to advance the timers.
 */
using UnityEngine;

public static class InputManager
{
    public static float timeSinceMouseMovement = 0.0f;
    public static float timeSinceAnyKeyPress = 0.0f;
    public static bool spaceBarKeyDown = false;
    public static bool debugKeysActive = false;
    static char[] debugKeysPassword = { 'd', 'e', 'b', 'u', 'g' };
    static int debugKeysPasswordIdx = 0;

    static bool keyboardInputAllowed = true;
    public static bool KeyboardInputAllowed 
    { 
        get { return keyboardInputAllowed; }
        set
        {
            // The events fire only on a real change, so setting the same value twice raises
            // nothing.
            if (keyboardInputAllowed != value)
            {
                keyboardInputAllowed = value;
                if (keyboardInputAllowed)
                {
                    if (KeyboardEnabled != null)
                    {
                        KeyboardEnabled();
                    }
                }
                else
                {
                    if (KeyboardDisabled != null)
                    {
                        KeyboardDisabled();
                    }
                }
            }
        }
    }
    static Vector3 prevMousePosition;

    public static GenericDelegate KeyboardEnabled;
    public static GenericDelegate KeyboardDisabled;

    // ---------------------- //
    // INIT                   //
    // ---------------------- //
    public static void InitInput()
    {
        // Default this to true in the editor and false in a build
        debugKeysActive = AppBase.Instance.RunningAsPreview();
        debugKeysPasswordIdx = 0;

        prevMousePosition = CameraManager.MousePosition;

        // Init Variables
        timeSinceMouseMovement = 0.0f;
        timeSinceAnyKeyPress = 0.0f;
    }

    // ---------------------- //
    // SHARED FUNCTIONS       //
    // ---------------------- //
    static void DebugPasswordCheck()
    {
        if (debugKeysActive) { return; }

        // If a debug key is pressed, ramp up the password
        if (InputManager.GetKeyDown(debugKeysPassword[debugKeysPasswordIdx].ToString()))
        {
            debugKeysPasswordIdx++;

            // If the end of the password has been pressed, unlock the debug keys 
            // for the remainder of the session
            if (debugKeysPasswordIdx >= debugKeysPassword.Length)
            {
                // Once this is set, the early return at the top freezes the index, so it never
                // runs past the array.
                debugKeysActive = true;
            }
        }
        else if (Input.anyKeyDown)
        {
            // Any other key restarts from the first letter and is not counted itself: typing d, e,
            // d leaves the index at 0, not 1.
            debugKeysPasswordIdx = 0;
        }
    }

    // ---------------------- //
    // REALLY REALLY SHARED   //
    // ---------------------- //
    public static void UpdateInput(float dt)
    {
        // Listen for debug keys while on cam2, in case the app comes up in an unexpected state and the user
        // wants to turn on debug mode sooner rather than later.
        if (!debugKeysActive && CameraManager.IsInIntroCamMode() && Input.GetKey("d"))
        {
            // Holding d during intro camera mode unlocks at once, without the full sequence and
            // without passing the keyboard gate.
            debugKeysActive = true;
        }

        DebugPasswordCheck();

        if (Input.anyKey)
        {
            // Input.anyKey is true while any key or mouse button is held, so the idle time grows
            // only on frames with nothing held: five idle frames at 0.1 s each give 0.5.
            timeSinceAnyKeyPress = 0.0f;
        }
        else
        {
            timeSinceAnyKeyPress += dt;
        }

        Vector3 newMousePosition = CameraManager.MousePosition;
        if (newMousePosition != prevMousePosition)
        {
            timeSinceMouseMovement = 0.0f;
        }
        else
        {
            timeSinceMouseMovement += dt;
        }
        prevMousePosition = newMousePosition;

        if (GetKeyDown("space")) {
            // True only on the frame the space bar goes down, and only while keyboard input is
            // allowed.
            spaceBarKeyDown = true;
        } else {
            spaceBarKeyDown = false;
        }

        // CRAZY HACKERY: Metrics on every mouse click to UnityEngine (not user interface, unity engine itself)
        if (Input.GetMouseButtonDown(0)) 
        {
            // Reported on every left-button press, whatever the keyboard gate says.
            Metrics.Report("ClickUnityObject");
        }
    }

    public static bool GetKeyDown(string key)
    {
        return (KeyboardInputAllowed && Input.GetKeyDown(key));
    }
    public static bool GetKeyDown(KeyCode key)
    {
        return (KeyboardInputAllowed && Input.GetKeyDown(key));
    }
}
