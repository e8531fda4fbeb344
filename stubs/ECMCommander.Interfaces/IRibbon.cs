// Stand-in for the ribbon interfaces of the host program's interface assembly, which can't be had
// here: only the members this library calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ECMCommander.Interfaces
{
    /// <summary>The ribbon of the host app.</summary>
    public interface IRibbon
    {
        IEnumerable<IRibbonTab> Tabs { get; }

        IRibbonTab AddTab();
    }

    /// <summary>One tab of the ribbon.</summary>
    public interface IRibbonTab
    {
        string Name { get; set; }

        string Caption { get; set; }

        IEnumerable<IRibbonGroup> Groups { get; }

        IRibbonGroup AddGroup();
    }

    /// <summary>One group (band) of a tab.</summary>
    public interface IRibbonGroup
    {
        string Name { get; set; }

        string Caption { get; set; }

        IEnumerable<IRibbonButton> Buttons { get; }

        IRibbonButton AddButton();
    }

    /// <summary>One button of a group.</summary>
    public interface IRibbonButton
    {
        string Name { get; set; }

        string Caption { get; set; }

        string Tooltip { get; set; }

        bool Visible { get; set; }

        object Tag { get; set; }

        Image SmallImage { get; set; }

        Image LargeImage { get; set; }

        /// <summary>Adds a handler that runs each time the button is clicked.</summary>
        void HookButtonClicked(EventHandler handler);
    }
}
