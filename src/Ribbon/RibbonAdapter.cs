/*
 * Lets scripts add and find ribbon tabs, bands and buttons, each wrapped in a script object around
 * its IRibbonTab, IRibbonGroup or IRibbonButton. The add methods reuse an item whose Name equals
 * the requested id, or create one, and then register the wrapper. addButton calls addBand, which
 * calls addTab when the tab is missing, so one call can build the whole chain. getTab, getBand and
 * getButton try the registry first and otherwise wrap existing ribbon items without registering
 * them. With no host or ribbon, the add methods still return wrappers, but their underlying items
 * are null.
 */
using ECMCommander.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ECMCommander.Scripting.JavaClient.Ribbon
{
    public class RibbonAdapter
    {
        private readonly ECMRibbonHost m_host;
        /// <summary>
        /// Keeps the wrappers the add methods hand out, so later lookups return those same objects
        /// along with any callbacks set on them.
        /// </summary>
        private readonly RibbonRegistry m_registry = new RibbonRegistry();

        public RibbonAdapter(ECMRibbonHost host)
        {
            m_host = host;
        }

        public RibbonScriptTab addTab(int pos, string taskGroup, string newTabId)
        {
            // A new tab takes the id as both Name and Caption, so FindTab finds it on the next
            // call.
            IRibbonTab tab = FindTab(newTabId);
            if (tab == null && m_host?.UnderlyingRibbon != null)
            {
                tab = m_host.UnderlyingRibbon.AddTab();
                tab.Name = newTabId;
                tab.Caption = newTabId;
            }

            // A fresh wrapper is built on every call, but the registry keeps only the first one
            // per id, so getTab can return an earlier object than this one.
            RibbonScriptTab wrapper = new RibbonScriptTab(newTabId, this, tab);
            m_registry.Register(wrapper);
            return wrapper;
        }

        public RibbonScriptBand addBand(string tabId, int pos, string newBandId)
        {
            // With no ribbon, addTab yields a null tab, so the band below wraps no group.
            IRibbonTab tab = FindTab(tabId) ?? addTab(-1, null, tabId).UnderlyingTab;
            IRibbonGroup group = tab?.Groups.FirstOrDefault(g => g.Name == newBandId);
            if (group == null && tab != null)
            {
                group = tab.AddGroup();
                group.Name = newBandId;
                group.Caption = newBandId;
            }

            RibbonScriptBand wrapper = new RibbonScriptBand(newBandId, tabId, group);
            m_registry.Register(wrapper);
            return wrapper;
        }

        public RibbonScriptButton addButton(string tabId, string bandId, string buttonId)
        {
            // A new button takes the id as both Name and Caption and is made visible.
            RibbonScriptBand band = addBand(tabId, -1, bandId);
            IRibbonButton button = band.UnderlyingGroup?.Buttons.FirstOrDefault(b => b.Name == buttonId);
            if (button == null && band.UnderlyingGroup != null)
            {
                button = band.UnderlyingGroup.AddButton();
                button.Name = buttonId;
                button.Caption = buttonId;
                button.Visible = true;
            }

            // A button that a script asked for before keeps its wrapper, and with it its callback.
            RibbonScriptButton wrapper = button?.Tag as RibbonScriptButton ?? new RibbonScriptButton(
                buttonId,
                bandId,
                tabId,
                button,
                m_host?.Cache);

            if (button != null && button.Tag != wrapper)
            {
                button.Tag = wrapper;
                // Hooked only when the button gets its wrapper; a button asked for again is not
                // hooked again.
                button.HookButtonClicked((_, __) => wrapper.execute());
            }

            m_registry.Register(wrapper);
            return wrapper;
        }

        public RibbonScriptTab getTab(string tabId)
        {
            // A tab found only on the ribbon gets a new wrapper that is not registered, so each
            // such call returns a different object.
            return m_registry.Tabs.FirstOrDefault(t => t.getId() == tabId) ??
                   (FindTab(tabId) == null ? null : new RibbonScriptTab(tabId, this, FindTab(tabId)));
        }

        public RibbonScriptBand getBand(string tabId, string bandId)
        {
            return m_registry.Bands.FirstOrDefault(b => b.getTabId() == tabId && b.getId() == bandId) ??
                   CreateBandWrapper(tabId, bandId);
        }

        public RibbonScriptBand getBand(string bandId)
        {
            // Tabs are tried in ribbon order, and the first one holding a group named bandId wins,
            // because Select is lazy and FirstOrDefault stops there.
            return m_registry.Bands.FirstOrDefault(b => b.getId() == bandId) ??
                   m_host?.UnderlyingRibbon?.Tabs.Select(t => CreateBandWrapper(t.Name, bandId)).FirstOrDefault(b => b != null);
        }

        public RibbonScriptButton getButton(string buttonId)
        {
            // The fallback wrapper is neither registered nor stored in the button's Tag.
            return m_registry.Buttons.FirstOrDefault(b => b.getId() == buttonId) ??
                   CreateButtonWrapper(buttonId);
        }

        public RibbonScriptTab[] getScriptTabs()
        {
            return m_registry.Tabs;
        }

        public RibbonScriptBand[] getBands()
        {
            return m_registry.Bands;
        }

        public RibbonScriptButton[] getButtons()
        {
            return m_registry.Buttons;
        }

        /// <summary>
        /// Read straight from the ribbon, so tabs that no script added appear too.
        /// </summary>
        public string[] getTabNames()
        {
            return m_host?.UnderlyingRibbon?.Tabs.Select(t => t.Name).ToArray() ?? new string[0];
        }

        public string[] getTabCaptions()
        {
            return m_host?.UnderlyingRibbon?.Tabs.Select(t => t.Caption).ToArray() ?? new string[0];
        }

        /// <summary>
        /// Builds a snapshot tree of anonymous objects, from tabs to bands to buttons, copied at
        /// call time, so later ribbon changes do not show in it.
        /// </summary>
        public object[] getTabs()
        {
            if (m_host?.UnderlyingRibbon == null)
                return new object[0];

            return m_host.UnderlyingRibbon.Tabs
                .Select(tab => new
                {
                    id = tab.Name,
                    title = tab.Caption,
                    bands = tab.Groups.Select(group => new
                    {
                        id = group.Name,
                        title = group.Caption,
                        buttons = group.Buttons.Select(button => new
                        {
                            id = button.Name,
                            title = button.Caption,
                            tooltip = button.Tooltip,
                            visible = button.Visible
                        }).ToArray()
                    }).ToArray()
                })
                .Cast<object>()
                .ToArray();
        }

        private IRibbonTab FindTab(string tabId)
        {
            return m_host?.UnderlyingRibbon?.Tabs.FirstOrDefault(t => t.Name == tabId);
        }

        private RibbonScriptBand CreateBandWrapper(string tabId, string bandId)
        {
            IRibbonTab tab = FindTab(tabId);
            IRibbonGroup group = tab?.Groups.FirstOrDefault(g => g.Name == bandId);
            return group == null ? null : new RibbonScriptBand(bandId, tabId, group);
        }

        private RibbonScriptButton CreateButtonWrapper(string buttonId)
        {
            foreach (IRibbonTab tab in m_host?.UnderlyingRibbon?.Tabs ?? new List<IRibbonTab>())
            {
                foreach (IRibbonGroup group in tab.Groups)
                {
                    IRibbonButton button = group.Buttons.FirstOrDefault(b => b.Name == buttonId);
                    if (button != null)
                        return new RibbonScriptButton(buttonId, group.Name, tab.Name, button, m_host?.Cache);
                }
            }

            return null;
        }
    }
}
