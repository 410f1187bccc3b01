/**
 * Manages simple fade in an fade out operations that apps a transition alpha
 * to images and such
 **/
public class GUIFader {

    public float fadeInTime = -1.0f;
    public float fadeOutTime = -1.0f;

    public float alpha = 1.0f;

    public FadedDelegate FadedIn;
    public FadedDelegate FadedOut;

    /// <summary>
    /// Fade-in takes priority: while fadeInTime is positive, a pending fade-out waits until the
    /// fade-in finishes.
    /// </summary>
    public virtual void FixedUpdate() {

        if(fadeInTime > 0) {
            // Alpha steps by deltaTime / fadeInTime, so with fadeInTime 1 and deltaTime 0.02 alpha
            // rises 0.02 per call.
            alpha = alpha + (UnityEngine.Time.deltaTime / fadeInTime);
            if(alpha >= 1.0f) {
                alpha = 1.0f;
                fadeInTime = -1.0f;   // Finished fading in, reset your settings
                if(FadedIn != null) {
                    FadedIn.Invoke();
                }
            }
        } else if(fadeOutTime > 0) {
            alpha = alpha - (UnityEngine.Time.deltaTime / fadeOutTime);
            if(alpha <= 0.0f) {
                alpha = 0.0f;
                fadeOutTime = -1.0f;  // Finished fading out, reset your settings
                if(FadedOut != null) {
                    FadedOut.Invoke();
                }
            }
        }
    }
}
