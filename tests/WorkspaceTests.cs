/*
 * Checks the workspace side of the runtime: one cookie and object store shared by host and script
 * names, user and version details, modal dialogs answered from a timer, and inbox folders whose
 * documents scripts list, select, insert and delete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ECMCommander.Scripting.JavaClient.Example;
using Xunit;

namespace ECMCommander.Scripting.JavaClient.Tests
{
    public class WorkspaceTests
    {
        [Fact]
        public void CookiesAndGlobalObjectsAreOneStoreIgnoringCase()
        {
            JintRuntime runtime = TestScripts.Start(
                "a.js", "function check() { workspace.setCookie('Size', 'L'); cookies2.put('shape', 'round');\n" +
                        "return [cookies.get('color'), cookies2.get('COLOR'), workspace.getCookie('Shape'), typeof globalObjects['thing']].join(); }");
            // The host sets Color and Thing before the call, and the script reads them back with
            // other casing through three names for the same store.
            runtime.SetCookie("Color", "red");
            runtime.SetObject("Thing", new object());

            Assert.Equal("red,red,round,object", runtime.CallFunction("check"));
            Assert.Equal("L", runtime.GetCookie("size"));
            // Setting an object to null removes it, so the script then sees undefined.
            runtime.SetObject("THING", null);
            Assert.Equal("red,red,round,undefined", runtime.CallFunction("check"));
        }

        [Fact]
        public void WorkspaceTellsUserLanguageAndVersion()
        {
            JintRuntime runtime = TestScripts.Start(
                "a.js", "function check() { workspace.setStatusMessage('busy');\n" +
                        "return [workspace.getUserName(), workspace.getUserId(), workspace.getLanguage(), workspace.getClientVersion()].join(); }");

            string version = typeof(JintRuntime).Assembly.GetName().Version.ToString();
            // The user id is expected to be 0 and the version to be the runtime assembly's.
            Assert.Equal(string.Join(",", Environment.UserName, 0, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, version), runtime.CallFunction("check"));
        }

        /// <summary>Calls a script function that shows dialogs and answers each from a timer once it is open.</summary>
        private static object Answer(JintRuntime runtime, string function, Action<Form> answer, params object[] args)
        {
            var answered = new HashSet<Form>();
            // A WinForms timer ticks on the calling thread's message loop, which a modal dialog
            // keeps pumping while CallFunction waits, so the handler can answer from inside the
            // script's call.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The answered set keeps a dialog that is still visible after its answer from
                    // being answered twice, and lets a dialog shown later get its own turn.
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !answered.Contains(f));
                    if (form != null && answered.Add(form))
                        answer(form);
                };
                timer.Start();
                // The timer stops and is disposed by using once the call returns.
                return runtime.CallFunction(function, args);
            }
        }

        [Fact]
        public void DialogsShowAndCommandLinksGiveTheOneBasedChoice()
        {
            JintRuntime runtime = TestScripts.Start(
                "a.js", "function info() { workspace.showInfoBox('Title', 'Text'); workspace.showAlertBox('Title', 'Alert'); return 1; }\n" +
                        "function ask(options) { return workspace.showCommandLinkDialog('Title', 'Header', 'Text', 0, options, ['first'], null); }");
            string[] options = { "a", "b", "c" };

            // An empty options list gives -1 without opening a dialog, which is why this call
            // needs no Answer.
            Assert.Equal(-1.0, runtime.CallFunction("ask", new object[] { new string[0] }));
            // info shows two boxes in turn, each closed by the timer, and then returns 1.
            Assert.Equal(1.0, Answer(runtime, "info", form => form.Close()));
            // Selecting the third row and accepting gives 3, the one-based choice; cancelling
            // gives -1.
            Assert.Equal(3.0, Answer(runtime, "ask", form =>
            {
                form.Controls.OfType<ListBox>().Single().SelectedIndex = 2;
                ((Button)form.AcceptButton).PerformClick();
            }, new object[] { options }));
            Assert.Equal(-1.0, Answer(runtime, "ask", form => ((Button)form.CancelButton).PerformClick(), new object[] { options }));
        }

        [Fact]
        public void InboxesListSelectInsertAndDeleteDocuments()
        {
            string first = TestScripts.Folder("a1.txt", "1", "a2.txt", "2");
            string second = TestScripts.Folder("b1.txt", "3");
            string insert = Path.Combine(TestScripts.Folder("new.txt", "4"), "new.txt");
            // The host gets the two folders as inboxes in order, and the script is given the
            // second folder's name and path.
            JintRuntime runtime = TestScripts.Start(new ExampleHost(first, second),
                "a.js", @"function check(secondName, secondPath, insert) {
    var a = intrays[0], r = [intrays.length, intray.getName() === a.getName(), intrays.getByName(secondName).getDirectory() === secondPath,
        intrays.getByName(secondPath).getDocumentCount()];
    a.selectRow(1);
    r.push(a.getFirstSelected().getName());
    a.clearSelection();
    a.selectDocument(a.getDocuments()[0]);
    r.push(a.getAllSelected().length, a.getFirstSelected().getTitle(), a.getFirstSelected().getFileName() === a.getDocuments()[0].getFileName());
    a.clearSelection();
    intrays[1].selectRow(0);
    r.push(intrays.getActive().getName() === secondName);
    a.selectAll();
    a.clearSelection();
    a.selectDocuments(a.getDocuments());
    r.push(a.getAllSelected().length, a.insertFile(insert).getFileName() === insert, a.getDocumentCount());
    a.getDocuments()[0].delete();
    a.refresh();
    r.push(a.getDocumentCount());
    return r.join();
}");

            object result = runtime.CallFunction("check", Path.GetFileName(second), second, insert);

            // In order: two inboxes; intray is the first; lookup by name and by path both work;
            // the second has 1 document; row 1 is a2.txt; one is selected; its title a1 has no
            // extension; selecting in the second inbox makes it active; 2 are selected; the insert
            // gives 3; delete with refresh leaves 2.
            Assert.Equal("2,true,true,1,a2.txt,1,a1,true,true,2,true,3,2", result);
            // On disk a1.txt is gone and new.txt now sits in the first folder.
            Assert.Equal(new[] { "a2.txt", "new.txt" }, Directory.GetFiles(first).Select(Path.GetFileName).OrderBy(n => n));
        }
    }
}
