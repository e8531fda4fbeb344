using Belveza.Runtime.Wrappers.ELOIndexServerBS;

namespace ECMCommander.Scripting.JavaClient
{
    /// <summary>
    /// The services from ECM Commander that the imported action scripts are able to talk to.
    /// </summary>
    public interface IJavaScriptHost
    {
        /// <summary>The ribbon of the host app.</summary>
        ECMCommander.Interfaces.IRibbon Ribbon { get; }
        /// <summary>The Intray tabs of the host app.</summary>
        ECMCommander.Interfaces.IPostboxControl[] Intrays { get; }

        /// <summary>The native IX wrapper.</summary>
        ELOIXWrapper IxWrapper { get; }
        /// <summary>The raw IX connection object.</summary>
        object IxConnection { get; }
        /// <summary>The client info (access data) of the active connection.</summary>
        EloixClient.IndexServer.ClientInfo ClientInfo { get; }

        /// <summary>The id of the logged in user, 0 when not known.</summary>
        int ActiveUserId { get; }
        /// <summary>The name of the logged in user, empty when not known.</summary>
        string ActiveUserName { get; }

        /// <summary>Forwards an event to the emulated Workspace.on(...) listeners.</summary>
        void FireEvent(string eventName, params object[] args);
        /// <summary>Gets a service object of the active connection.</summary>
        T GetService<T>() where T : class;
    }
}
