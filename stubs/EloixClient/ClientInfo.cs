// Stand-in for the index-server client's access data, which can't be had here.
namespace EloixClient.IndexServer
{
    /// <summary>
    /// The access data of a connection; the host hands one in as IJavaScriptHost.ClientInfo.
    /// </summary>
    public class ClientInfo
    {
    }
}
