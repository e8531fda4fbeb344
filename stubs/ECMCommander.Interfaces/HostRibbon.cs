// Plain in-memory stand-in of the host program's ribbon, which can't be had here: tabs, groups and
// buttons are kept in lists, and a button can be clicked from code.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ECMCommander.Interfaces
{
    public class HostRibbon : IRibbon
    {
        private readonly List<IRibbonTab> m_tabs = new List<IRibbonTab>();

        public IEnumerable<IRibbonTab> Tabs => m_tabs;

        public IRibbonTab AddTab()
        {
            var tab = new HostRibbonTab();
            m_tabs.Add(tab);
            return tab;
        }
    }

    public class HostRibbonTab : IRibbonTab
    {
        private readonly List<IRibbonGroup> m_groups = new List<IRibbonGroup>();

        public string Name { get; set; }

        public string Caption { get; set; }

        public IEnumerable<IRibbonGroup> Groups => m_groups;

        public IRibbonGroup AddGroup()
        {
            var group = new HostRibbonGroup();
            m_groups.Add(group);
            return group;
        }
    }

    public class HostRibbonGroup : IRibbonGroup
    {
        private readonly List<IRibbonButton> m_buttons = new List<IRibbonButton>();

        public string Name { get; set; }

        public string Caption { get; set; }

        public IEnumerable<IRibbonButton> Buttons => m_buttons;

        public IRibbonButton AddButton()
        {
            var button = new HostRibbonButton();
            m_buttons.Add(button);
            return button;
        }
    }

    public class HostRibbonButton : IRibbonButton
    {
        private event EventHandler m_clicked;

        public string Name { get; set; }

        public string Caption { get; set; }

        public string Tooltip { get; set; }

        public bool Visible { get; set; }

        public object Tag { get; set; }

        public Image SmallImage { get; set; }

        public Image LargeImage { get; set; }

        public void HookButtonClicked(EventHandler handler)
        {
            m_clicked += handler;
        }

        /// <summary>Raises every hooked handler, as a click on the button does.</summary>
        public void Click()
        {
            m_clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
