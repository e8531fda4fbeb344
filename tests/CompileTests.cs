/*
 * Checks what loading scripts produces: which files become engines, how required libraries are
 * found and run, and how load failures are sorted into categories with positions. Each test starts
 * a runtime from named script texts through TestScripts.Start.
 */
using System.Linq;
using Xunit;

namespace ECMCommander.Scripting.JavaClient.Tests
{
    public class CompileTests
    {
        [Fact]
        public void EachScriptGetsItsEngineWithItsLibrariesAndAFailingOneIsLeftOut()
        {
            JintRuntime runtime = TestScripts.Start(
                "good.js", "//@include lib_util\n// @requires helper\nimportPackage(Packages.de.elo.ix.client);\n" +
                           "var map = new java.util.concurrent.ConcurrentHashMap();\nfunction check() { return [utilLoaded, helperLoaded].join(); }",
                "lib_util.js", "var utilLoaded = true;",
                "lib_helper.js", "var helperLoaded = true;",
                "broken.js", "function (");

            // Only good.js gets an engine: the lib_ files serve as libraries and broken.js lands
            // in CompileErrors instead.
            JintFile good = runtime.Engines.Single().ScriptFile;
            JintCompileError error = runtime.CompileErrors.Single();
            // Both flags are true, so the //@include line and the // @requires line each pulled in
            // their library before good.js ran.
            Assert.Equal("true,true", runtime.CallFunction("check"));
            Assert.Equal(new[] { "de.elo.ix.client" }, good.ImportedPackages);
            // The importPackage argument is recorded, while the java.util reference is expected to
            // be gone from the compiled text.
            Assert.DoesNotContain("java.util", good.CompiledCode);
            Assert.Equal("broken.js", error.ScriptName);
            Assert.Equal(JintCompileErrorCategory.Syntax, error.Category);
        }

        [Fact]
        public void RequiresResolveByLibraryNamesAndRunEachFileOnce()
        {
            // Each library appends its tag to a shared runs array and creates the array on first
            // use, so the array's order is the run order.
            const string push = "var runs = (typeof runs === 'undefined') ? [] : runs;\nruns.push('{0}');";
            JintRuntime runtime = TestScripts.Start(
                "main.js", "// @requires a\n// @requires x.y\n// @requires sol.common.Config\n// @requires main\n" +
                           "var mainRuns = (typeof mainRuns === 'undefined') ? 1 : mainRuns + 1;\nfunction check() { return runs.concat(mainRuns).join(); }",
                "lib_a.js", "// @requires b\n" + push.Replace("{0}", "a"),
                "LIB_b.js", "// @requires lib_a.js\n" + push.Replace("{0}", "b"),
                "lib_x.y.js", push.Replace("{0}", "xy"),
                "lib_sol.Config.js", push.Replace("{0}", "config"));

            // b runs before a although a is required first, because a needs b. The a–b cycle, main
            // requiring itself and repeated names run nothing twice, so mainRuns is 1. Names match
            // the lib_ prefix in any case, with or without .js, and sol.common.Config is expected
            // to find lib_sol.Config.js.
            Assert.Equal("b,a,xy,config,1", runtime.CallFunction("check"));
        }

        [Fact]
        public void CompileErrorsAreCategorisedWithPositions()
        {
            // The numeric prefixes only fix the order after sorting by name.
            JintRuntime runtime = TestScripts.Start(
                "1syntax.js", "var a = 1;\nvar = 2;",
                "2reference.js", "missingThing.run();",
                "3overload.js", "ribbon.getTab();",
                "4other.js", "throw new Error('boom');",
                "5fine.js", "function fine() { return 1; }");

            JintCompileError[] errors = runtime.CompileErrors.OrderBy(e => e.ScriptName).ToArray();
            Assert.Equal("Syntax,ReferenceMissing,ClrOverloadMismatch,Other", string.Join(",", errors.Select(e => e.Category)));
            // The syntax error is on the second line and has a column, while the missing reference
            // has no line; 5fine still loads and its function runs.
            Assert.Equal(2, errors[0].Line);
            Assert.NotNull(errors[0].Column);
            Assert.Null(errors[1].Line);
            Assert.Equal(1, runtime.RunScript("fine"));
        }
    }
}
