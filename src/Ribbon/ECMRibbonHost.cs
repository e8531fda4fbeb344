/*
 * Pairs a ribbon with an optional JintCache for RibbonAdapter; the one-argument constructor leaves
 * Cache null, and buttons built from such a host then ignore setIcon.
 */
using ECMCommander.Interfaces;

namespace ECMCommander.Scripting.JavaClient.Ribbon
{
    public class ECMRibbonHost
    {
        public ECMRibbonHost(IRibbon ribbon)
            : this(ribbon, null)
        {
        }

        public ECMRibbonHost(IRibbon ribbon, JintCache cache)
        {
            this.UnderlyingRibbon = ribbon;
            this.Cache = cache;
        }

        public IRibbon UnderlyingRibbon { get; }

        public JintCache Cache { get; }
    }
}
