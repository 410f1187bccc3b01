/*
 * Stands in for uWebKit's BridgeEventHandler: a C# method a page calls through the bridge. It sits
 * beside BridgeEventArgs, which its signature names.
 */
namespace UWK
{
    public delegate void BridgeEventHandler(object sender, BridgeEventArgs args);
}
