/*
 * Keeps the tab, band and button wrappers that RibbonAdapter hands out, one per id within each
 * kind, and returns copies of them as arrays.
 */
using System.Collections.Generic;
using System.Linq;

namespace ECMCommander.Scripting.JavaClient.Ribbon
{
    public class RibbonRegistry
    {
        private readonly List<RibbonScriptTab> m_tabs = new List<RibbonScriptTab>();
        private readonly List<RibbonScriptBand> m_bands = new List<RibbonScriptBand>();
        private readonly List<RibbonScriptButton> m_buttons = new List<RibbonScriptButton>();

        public RibbonScriptTab[] Tabs => m_tabs.ToArray();

        public RibbonScriptBand[] Bands => m_bands.ToArray();

        public RibbonScriptButton[] Buttons => m_buttons.ToArray();

        /// <summary>
        /// A wrapper whose id is already present is dropped and the first one stays, and a null
        /// wrapper is ignored; ids are compared ordinally, so "Tools" and "tools" are both kept.
        /// </summary>
        public void Register(RibbonScriptTab tab)
        {
            if (tab != null && m_tabs.All(registered => registered.getId() != tab.getId()))
                m_tabs.Add(tab);
        }

        public void Register(RibbonScriptBand band)
        {
            if (band != null && m_bands.All(registered => registered.getId() != band.getId()))
                m_bands.Add(band);
        }

        public void Register(RibbonScriptButton button)
        {
            if (button != null && m_buttons.All(registered => registered.getId() != button.getId()))
                m_buttons.Add(button);
        }
    }
}
