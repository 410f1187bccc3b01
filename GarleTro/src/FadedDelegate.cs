/// <summary>
/// Raised by a GUIFader when it has finished fading in or out.
/// </summary>
public delegate void FadedDelegate();
