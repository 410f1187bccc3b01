/*
 * Saves the screen as Screenshot.png at four times resolution when the o key is pressed.
 */
using UnityEngine;

public class HiResScreenShots : MonoBehaviour
{
    public int resWidth = 4096;
    public int resHeight = 2232;

    // Update is called once per frame
    void Update()
    {
        if (InputManager.GetKeyDown("o"))
        {
            Application.CaptureScreenshot("Screenshot.png", 4);
            Log.Main.Debug(string.Format("Screenshot taken in Unity folder"));
        }

    }

}
