// Stand-in for the index-server client's connection class, which can't be had here. JintRuntime
// exports every public type of this assembly to scripts, so it holds this type and ClientInfo only.
namespace EloixClient.IndexServer
{
    /// <summary>
    /// A connection to the index server; the host hands one in as IJavaScriptHost.IxConnection.
    /// </summary>
    public class IXConnection
    {
    }
}
