/// <summary>
/// Runs once when a camera fade ends, with the argument given when the fade was started.
/// </summary>
public delegate void FadeFinishedFunc(object arg);
