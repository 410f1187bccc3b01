/// <summary>
/// Holds a message string for subclasses; its own Run does nothing.
/// </summary>
public class WMGlobalMessageResponse : WMResponseBase
{
	public string theMessage;
	
	public override void Run()
    {
    }
}
