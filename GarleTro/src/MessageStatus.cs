/// <summary>
/// Life cycle of a message: Init, Loading, Loaded, Activated, Complete, or Failed / ForceQuit.
/// </summary>
public enum MessageStatus { Init, Loading, Loaded, Activated, Complete, Failed, ForceQuit }
