/// <summary>
/// A notification without arguments.
/// </summary>
public delegate void GenericDelegate();
