/*
 * Checks how fired events and run commands reach script functions and listeners, and which result
 * is returned.
 */
using System.Linq;
using ECMCommander.Scripting.JavaClient.Emulation;
using Xunit;

namespace ECMCommander.Scripting.JavaClient.Tests
{
    public class EventTests
    {
        [Fact]
        public void EventsReachEveryScriptThenListenersWithObjectArguments()
        {
            JintRuntime runtime = TestScripts.Start(
                "a.js", "var seen = [];\nfunction eloTreeSelectEnd(doc) { seen.push('a:' + doc.getName()); return 5; }\nfunction check() { return seen.join(); }",
                "b.js", "function eloTreeSelectEnd(doc) { return -1; }\n" +
                        "workspace.on('TreeSelectEnd', function (doc) { return doc.getName() + '!'; });");

            // Script functions are found under the full event name, while the workspace.on
            // listener registered without the lower-case prefix also hears it.
            object result = runtime.FireEvent("eloTreeSelectEnd", new IntrayDocument { name = "doc.txt" });

            // Every script's handler runs, then the listener: the listener's later text replaces
            // a's 5, and b's -1 counts for nothing.
            Assert.Equal("doc.txt!", result);
            Assert.Equal("a:doc.txt", runtime.CallFunction("check"));
        }

        [Fact]
        public void NullAndNegativeResultsAreIgnoredAndOnlyTheEloPrefixIsDropped()
        {
            JintRuntime runtime = TestScripts.Start(
                "a.js", "function eloSave() { return 5; }\nfunction ELOSave() { return 6; }",
                "b.js", "function eloSave() { return null; }\n" +
                        "workspace.on('Save', function () { return -2; });\nworkspace.on('ELOSave', function () { return 7; });");

            // b's null and the Save listener's -2 are passed over, leaving a's 5 as a double.
            // ELOSave keeps its upper-case prefix, so only the listener under that full name hears
            // it, and its 7 replaces a's 6. An event nobody handles gives null.
            Assert.Equal(5.0, runtime.FireEvent("eloSave"));
            Assert.Equal(7.0, runtime.CallGlobalFunction("ELOSave"));
            Assert.Null(runtime.FireEvent("eloNothing"));
        }

        [Fact]
        public void RunScriptCallsTheNamedFunctionWithParsedArguments()
        {
            JintRuntime runtime = TestScripts.Start(
                "a.js", "function f(s, i, d) { return s === 'a' && i === 2 && d === 1.5 ? 7 : 0; }\nfunction g() { return 3; }\n" +
                        "function fromVBS_x() { return 4; }\nfunction which() { return 1; }",
                "b.js", "function which() { return 2; }");

            // A bare name, a call with or without arguments and a trailing semicolon all run; f's
            // arguments arrive as a string, an integer and a decimal.
            Assert.Equal(new[] { 7, 3, 3, 3, 4 }, new[] { "f('a', 2, 1.5)", "g", "g()", "g;", "JS.x" }.Select(runtime.RunScript));
            // which is defined in both scripts, and a.js's 1 is the value expected.
            Assert.Equal(1.0, runtime.CallFunction("which"));
        }

        [Fact]
        public void RunScriptGivesZeroWithoutResultAndMinusOneOnFailure()
        {
            JintRuntime runtime = TestScripts.Start(
                "a.js", "function none() { }\nfunction fails() { throw 'no'; }\nfunction text() { return 'abc'; }");

            // No return value and an unknown name both give 0; a thrown value and a non-numeric
            // result both give -1.
            Assert.Equal(new[] { 0, 0, -1, -1 }, new[] { "none", "missing", "fails()", "text" }.Select(runtime.RunScript));
        }
    }
}
