/*
 * Draws a single-colour overlay across the whole screen and can fade it from its current colour to
 * a target colour over a set time. The colour is held in a 1x1 texture that is stretched over the
 * screen. StartFade sets up the fade and stores a one-shot callback. An owner must call DoOnGUI
 * from a GUI pass so the fade advances, the overlay is drawn and the callback runs once the fade
 * ends.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	private Texture2D m_FadeTexture;

	private float fadeTime;  // time left in the current fade; 0 means no fade is progressing
	/// <summary>
	/// Used as the divisor when the blend factor is computed. It is always non-zero while fadeTime
	/// is above zero.
	/// </summary>
	private float fadeTimeTotal;
	/// <summary>
	/// While this callback is pending, StartFade ignores new requests.
	/// </summary>
	private FadeFinishedFunc fadeFinishedFunc;
	private System.Object fadeFinishedFuncArg;

	public bool isCameraFading;

	private GUIStyle m_BackgroundStyle = new GUIStyle();                // Style for background tiling
	private Color m_OriginalScreenOverlayColor=new Color(0f,0f,0f,0f);  // overlay color at the start of the fade
	private Color m_CurrentScreenOverlayColor = new Color(0f,0f,0f,0f);	// the overlay color, changes over the time of the fade
	private Color m_TargetScreenOverlayColor = new Color(0f,0f,0f,0f);  // the overlay color the fade will end at
	private Color m_DeltaColor = new Color(0f,0f,0f,0f);				// difference between the target and the original overlay color

	/// <summary>
	/// Unity draws lower GUI.depth values on top, so this places the overlay above GUI at the
	/// default depth.
	/// </summary>
	private int m_FadeGUIDepth = -100;

	private void Awake ()
	{
		// 1x1 texture should be enough.
		m_FadeTexture = new Texture2D( 1, 1 );

		// Tile the texture
		m_BackgroundStyle.normal.background = m_FadeTexture;

		// Initialize the current screen overlay color
		SetScreenOverlayColor (m_CurrentScreenOverlayColor);
	}

	public void SetBackgroundTransparent()
	{
		m_OriginalScreenOverlayColor = new Color(0f,0f,0f,0f);
		m_CurrentScreenOverlayColor = new Color(0f,0f,0f,0f);
		m_TargetScreenOverlayColor = new Color(0f,0f,0f,0f);
		SetScreenOverlayColor (m_CurrentScreenOverlayColor);
		// A pending callback is left in place, so it still runs on the next DoOnGUI.
		fadeTime = 0;
		fadeTimeTotal = 0;
	}

	public bool IsCameraFadeActive()
	{
		return fadeTime > 0.0f;
	}

	public void DoOnGUI()
	{
 		if (fadeTime > 0.0f)
		{
			fadeTime -= Time.deltaTime;
			if (fadeTime < 0.0f)
				fadeTime = 0.0f;

			// With a total of 2 and 0.5 seconds left, the factor is 0.75, so the colour is three
			// quarters of the way to the target.
			float factor = 1.0f - (fadeTime / fadeTimeTotal);
			SetScreenOverlayColor( m_OriginalScreenOverlayColor + (m_DeltaColor * factor) );
		}
		else if (fadeFinishedFunc != null)
		{
			isCameraFading = false;
			// The field is cleared before the call so the callback can start a new fade without
			// being blocked by the check in StartFade.
			FadeFinishedFunc func = fadeFinishedFunc;
			fadeFinishedFunc = null;
			func(fadeFinishedFuncArg);
			fadeFinishedFuncArg = null;
		}
		else
		{
			isCameraFading = false;
		}

		// A fully transparent overlay is not drawn at all.
		if (m_CurrentScreenOverlayColor.a > 0.0f)
		{
			GUI.depth = m_FadeGUIDepth;
			// Draw the background GUI
			GUI.Label( new Rect( CameraManager.ScreenLeft-10, CameraManager.ScreenVOffset-10, CameraManager.ScreenWidth+10+1, CameraManager.ScreenHeight+10+1 ), m_FadeTexture, m_BackgroundStyle );
		}
	}

	public void SetScreenOverlayColor(Color newScreenOverlayColor)
	{
		m_CurrentScreenOverlayColor = newScreenOverlayColor;
		m_FadeTexture.SetPixel(0, 0, m_CurrentScreenOverlayColor );
		m_FadeTexture.Apply();
	}

	public void StartFade ( Color newScreenOverlayColor, float fadeDuration, FadeFinishedFunc finishedFunc, System.Object arg )
	{
		if (fadeFinishedFunc != null)
			// don't override existing.
			return;

		// A zero or negative duration applies the colour at once. fadeTime stays at 0, so the
		// callback fires on the next DoOnGUI.
		if (fadeDuration <= 0.0f)
		{
			SetScreenOverlayColor(newScreenOverlayColor);
		}
		else
		{
			fadeTime = fadeDuration;
			fadeTimeTotal = fadeDuration;
			m_OriginalScreenOverlayColor = m_CurrentScreenOverlayColor;
			m_TargetScreenOverlayColor = newScreenOverlayColor;
			m_DeltaColor = m_TargetScreenOverlayColor - m_OriginalScreenOverlayColor;
		}
		isCameraFading = true;
		fadeFinishedFunc = finishedFunc;
		fadeFinishedFuncArg = arg;
	}
}
