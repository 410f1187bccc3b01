/*
 * Replaces the system pointer with the GUITexture's texture, drawn in OnGUI centred on the mouse
 * with y flipped because GUI space counts from the top. Update runs a small state machine over the
 * fading flags. After the mouse rests, StartFadeTimer waits three seconds and starts a fade toward
 * fadeTo, and any movement switches to fading back up to normalAlpha. During either fade,
 * currentAlpha, which OnGUI applies, trails fadeValue by one frame.
 */
using UnityEngine;

using System.Collections;

public class MouseCursor : MonoBehaviour
{
    public Texture2D normalCursor;
    public float nativeRatio;

    // Variables to hold textures and values for fading
    Vector3 lastPosition;
    public float normalAlpha;
    bool cursorIsFadingDown = true;
    public float fadeTo;
    public float fadeRate;
    float currentAlpha;
    bool cursorIsMoving = true;
    bool cursorIsFadingUp;
    bool cursorIsFaded;
    bool fadeTimerStart;
    float fadeValue;

    // Mouse offset
    float mouseOffsetX;
    float mouseOffsetY;

    void Start()
    {
        // These assignments replace any inspector values at start-up.
        nativeRatio = 1.3333f;
        normalAlpha = 1.0f;
        fadeTo = 0.01f;
        fadeRate = 0.35f;

        // Set the normal mouse and check for the mouse move so we don't fade right away
        guiTexture.texture = normalCursor;

        // Set the offsets to make the cursor more central
        mouseOffsetX = guiTexture.texture.width / 2.0f;
        // Half the texture size is subtracted when drawing, so the image's centre sits on the
        // pointer.
        mouseOffsetY = guiTexture.texture.height / 2.0f;

        // Set the initial alpha
        currentAlpha = normalAlpha;

        // Accurately scale and replace the mouse cursor based on the screen resolution
        float screenRatio = (float)CameraManager.ScreenWidth / (float)CameraManager.ScreenHeight;
        // On a 1920x1080 screen the ratio is about 1.778, so the x scale is set to about 0.75.
        transform.localScale = new Vector3(nativeRatio / screenRatio, 1f, 1f);

        Screen.showCursor = false;
        fadeValue = normalAlpha;
    }

    // ---------------------- //
    // FADE UPDATED FUNCTIONS //
    // ---------------------- //
    void Update()
    {
        // Check if the mouse has moved
        Vector3 newPosition = CameraManager.MousePosition;

        // Has the mouse moved?
        if (newPosition != lastPosition)
        {
            lastPosition = newPosition;
            cursorIsMoving = true;
            StopAllCoroutines();
            fadeTimerStart = false;
            // If the cursor is faded from lack of movement, this makes it unfade
            if(cursorIsFadingDown || cursorIsFaded)
            {
                cursorIsFadingUp = true;
                cursorIsFaded = false;
                cursorIsFadingDown = false;
            }
        }
        else
        {
            if (!cursorIsFaded)
            {
                cursorIsMoving = false;
                // fadeTimerStart keeps a single timer coroutine running while the mouse stays
                // still.
                if(!fadeTimerStart)
                {
                    PelranoLog.Ben("Start FADE TIMER");
                    StartCoroutine(StartFadeTimer());
                }
            }
        }
        // Are we fading the cursor
        if(cursorIsFadingDown)
        {
            currentAlpha = fadeValue;
            fadeValue -= fadeRate * Time.deltaTime;
            // At a fadeRate of 0.35 per second, going from 1.0 down to the 0.01 floor takes about
            // 2.8 seconds, and the climb back up takes about the same.
            if(fadeValue < fadeTo)
            {
                fadeValue = fadeTo;
                cursorIsFadingDown = false;
                cursorIsFaded = true;
            }
        }
        // Are we unfading the cursor
        if(cursorIsFadingUp)
        {
            currentAlpha = fadeValue;
            fadeValue += fadeRate * Time.deltaTime;
            if(fadeValue >= normalAlpha)
            {
                fadeValue = normalAlpha;
                currentAlpha = normalAlpha;
                cursorIsFadingUp = false;
            }
        }
    }
    
    IEnumerator StartFadeTimer()
    {
        fadeTimerStart = true;
        PelranoLog.Ben("FADE TIMER STARTED" + Time.time);

        yield return new WaitForSeconds(3.0f);

        PelranoLog.Ben("FADE TIMER FINISHED" + Time.time);
        fadeTimerStart = false;
        // Make sure that the user didn't move the mouse before the fade timer finished
        if(!cursorIsMoving)
        {
            // Any movement stops this timer, so reaching here means the mouse rested for the
            // whole wait.
            cursorIsFadingDown = true;
        }

    }

    // ---------------------- //
    // GUI - DRAWING          //
    // ---------------------- //
    void OnGUI()
    {
        // Set the mouse color
        GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);

        // Draw the textures with new transform
        GUI.DrawTexture(new Rect(CameraManager.MousePosition.x - mouseOffsetX, CameraManager.ScreenHeight - CameraManager.MousePosition.y - mouseOffsetY, guiTexture.texture.width, guiTexture.texture.height), guiTexture.texture);
    }
}
