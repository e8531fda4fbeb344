/*
 * Holds the IJavaScriptHost passed to its constructor and returns it from Host; nothing else
 * happens here.
 */
using ECMCommander.Interfaces;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class ArchiveAdapter
    {
        private readonly IJavaScriptHost m_host;

        public ArchiveAdapter(IJavaScriptHost host)
        {
            m_host = host;
        }

        public IJavaScriptHost Host => m_host;
    }
}
