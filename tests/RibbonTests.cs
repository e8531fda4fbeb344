/*
 * Checks the ribbon that scripts build and how clicks reach their callbacks. Each test starts
 * scripts on an ExampleHost and clicks buttons by name through it. It then compares the script
 * view of tabs, bands and buttons with the host's tabs, groups and buttons that mirror them.
 */
using System.IO;
using System.Linq;
using ECMCommander.Interfaces;
using ECMCommander.Scripting.JavaClient.Example;
using ECMCommander.Scripting.JavaClient.Ribbon;
using Xunit;

namespace ECMCommander.Scripting.JavaClient.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void ScriptsBuildTheRibbonAndAClickRunsTheCallbackOnce()
        {
            var host = new ExampleHost();
            // The tabs and buttons come from eloExpandRibbon, which must have run by the time
            // Start returns, since Click follows at once.
            JintRuntime runtime = TestScripts.Start(host,
                "tools.js", @"var clicks = 0;
function eloExpandRibbon() {
    var tab = ribbon.addTab(1, null, 'tools');
    tab.title = 'Tools';
    tab.addBand(1, 'edit').title = 'Edit';
    var button = ribbon.addButton('tools', 'edit', 'count');
    button.title = 'Count';
    button.tooltip = 'Counts';
    button.setCallback(function () { clicks++; }, this);
    ribbon.addButton('tools', 'edit', 'hidden').setEnabled(false);
}
function check() {
    return [ribbon.getTab('tools').title, ribbon.getBand('tools', 'edit').title, ribbon.getBand('edit').id, ribbon.getButton('count').tooltip,
        ribbon.getTabNames().join('|'), ribbon.getTabCaptions().join('|'), ribbon.getScriptTabs().length, ribbon.getBands().length,
        ribbon.getButtons().length, ribbon.getButton('hidden').isEnabled(), ribbon.getTab('tools').isVisible(),
        ribbon.getTabs()[0].bands[0].buttons[1].visible, clicks].join();
}");

            Assert.True(host.Click("count"));
            // clicks is 1 after the one click, and getBand with only a name still finds edit. The
            // button set to not enabled reads as not enabled and not visible, while its tab stays
            // visible.
            Assert.Equal("Tools,Edit,edit,Counts,tools,Tools,1,1,2,false,true,false,1", runtime.CallFunction("check"));
            IRibbonTab tab = host.Ribbon.Tabs.Single();
            // The host shows the script titles as captions and also hides the disabled button.
            Assert.Equal("Tools/Edit/Count", tab.Caption + "/" + tab.Groups.Single().Caption + "/" + host.Button("count").Caption);
            Assert.False(host.Button("hidden").Visible);
        }

        [Fact]
        public void CallbacksDecideStateAndAButtonAskedForAgainKeepsOneClick()
        {
            var host = new ExampleHost();
            // again is requested three times, and each call returns the same button, so the later
            // calls change it instead of adding more.
            string dir = TestScripts.Folder(
                "vector.svg", "<svg/>",
                "a.js", @"var clicks = 0;
var mod = { step: 10, add: function () { clicks += this.step; }, enabled: function () { return !this.step; } };
function eloExpandRibbon() {
    var button = ribbon.addButton('t', 'b', 'again');
    button.setCallback(function () { clicks++; }, this);
    button.setIcon('icon');
    ribbon.addButton('t', 'b', 'again').setCallback(mod.add, mod);
    ribbon.addButton('t', 'b', 'again').title = 'Again';
    var svg = ribbon.addButton('t', 'b', 'svg');
    svg.setIcon('vector');
    svg.setEnabledCallback(mod.enabled, mod);
    ribbon.getTab('t').setVisibleCallback(function () { return this.getId() !== 't'; }, ribbon.getTab('t'));
}
function check() { return [clicks, ribbon.getButton('svg').isEnabled(), ribbon.getTab('t').isVisible()].join(); }");
            // A real PNG is written before loading so that icon resolves to an image; vector.svg
            // gives none.
            TestScripts.WritePng(Path.Combine(dir, "icon.png"));
            // LoadScripts is used instead of TestScripts.Start so that the folder's image files
            // become assets.
            JintRuntime runtime = host.Start(Program.LoadScripts(dir));

            host.Click("again");
            // One click gives 10, because only the last callback, mod.add bound to mod, runs. The
            // enabled callback returns !10, which is false, and the tab's visible callback, bound
            // to the tab, returns false because its id is t.
            Assert.Equal("10,false,false", runtime.CallFunction("check"));
            Assert.Equal("Again", host.Button("again").Caption);
            Assert.NotNull(host.Button("again").SmallImage);
            Assert.Null(host.Button("svg").SmallImage);
        }

        [Fact]
        public void LegacyDefinitionsPlaceButtonsAndAListedButtonClicksOnce()
        {
            var host = new ExampleHost();
            // Legacy getter functions describe tabs, bands and button places as entries split by
            // semicolons, with fields split by commas.
            JintRuntime runtime = TestScripts.Start(host,
                "legacy.js", @"var clicks = '';
function getExtraTabs() { return '1,tools,Tools;bad'; }
function getExtraBands() { return 'tools,1,misc;tools'; }
function getScriptButtonPositions() { return '7,tools,misc,5;8,archive'; }
function eloScriptButton7Start() { clicks += this.getId(); }
function getScriptButton7Name() { return 'Seven'; }
function getScriptButton7Tooltip() { return 'Tip'; }
function eloScriptButton9Start() { clicks += this.getId(); }
function check() { return clicks; }",
                "faulty.js", "function getExtraBands() { return 'tools,x,broken'; }");

            // Each start function's this is its button, so clicking 7 then 9 appends each id once.
            host.Click("7");
            host.Click("9");
            Assert.Equal("79", runtime.CallFunction("check"));
            // Button 7 sits in tools/misc with the name and tooltip from its getters. Button 9,
            // which has only a start function, gets archive/export and the caption Button9. Button
            // 8 has a place but no start function and gets no button.
            Assert.Equal(new[] { "tools/misc/7/Seven/Tip", "archive/export/9/Button9/" },
                host.Ribbon.Tabs.SelectMany(t => t.Groups.SelectMany(g => g.Buttons.Select(b => t.Name + "/" + g.Name + "/" + b.Name + "/" + b.Caption + "/" + b.Tooltip))));
            // The fourth field of 7's position entry becomes its priority.
            Assert.Equal(5, ((RibbonScriptButton)host.Button("7").Tag).priority);
            // The band from faulty.js, whose position is x, is not created.
            Assert.DoesNotContain(host.Ribbon.Tabs.SelectMany(t => t.Groups), g => g.Name == "broken");
        }
    }
}
