using System;
using System.Linq;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using ECMCommander.Interfaces;
using EloixClient.IndexServer;

namespace ECMCommander.Scripting.JavaClient.Example
{
    /// <summary>
    /// Does the host program's part over the stand-ins in stubs/: one ribbon, one postbox per
    /// inbox folder, an index-server connection and the user name from the environment.
    /// </summary>
    public class ExampleHost : IJavaScriptHost
    {
        private readonly HostRibbon m_ribbon = new HostRibbon();

        public ExampleHost(params string[] inboxDirs)
        {
            Intrays = (inboxDirs ?? new string[0]).Select(d => (IPostboxControl)new FolderPostbox(d)).ToArray();
        }

        /// <summary>The runtime that FireEvent forwards to; set once it is created.</summary>
        public JintRuntime Runtime { get; set; }

        /// <summary>Creates the runtime over the cache's scripts, as the host program does.</summary>
        public JintRuntime Start(JintCache cache)
        {
            Runtime = new JintRuntime(this, cache.Codes, cache);
            return Runtime;
        }

        public IRibbon Ribbon => m_ribbon;

        public IPostboxControl[] Intrays { get; }

        public ELOIXWrapper IxWrapper { get; } = new ELOIXWrapper();

        public object IxConnection { get; } = new IXConnection();

        public ClientInfo ClientInfo { get; } = new ClientInfo();

        public int ActiveUserId => 0;

        public string ActiveUserName => Environment.UserName;

        public void FireEvent(string eventName, params object[] args)
        {
            Runtime?.FireEvent(eventName, args);
        }

        /// <summary>This host offers no services beyond its properties.</summary>
        public T GetService<T>() where T : class
        {
            return null;
        }

        /// <summary>The ribbon button with that id, or null when there is none.</summary>
        public HostRibbonButton Button(string buttonId)
        {
            return m_ribbon.Tabs
                .SelectMany(t => t.Groups)
                .SelectMany(g => g.Buttons)
                .OfType<HostRibbonButton>()
                .FirstOrDefault(b => b.Name == buttonId);
        }

        /// <summary>Clicks the ribbon button with that id; false when there is none.</summary>
        public bool Click(string buttonId)
        {
            HostRibbonButton button = Button(buttonId);
            button?.Click();
            return button != null;
        }
    }
}
