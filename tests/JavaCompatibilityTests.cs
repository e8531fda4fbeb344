/*
 * Checks the Java-like names scripts can use: emulated Java classes, package paths, constants, the
 * host's connection objects, and log and console output routed to log4net.
 */
using System.IO;
using System.Linq;
using System.Threading;
using ECMCommander.Scripting.JavaClient.Emulation;
using ECMCommander.Scripting.JavaClient.Example;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace ECMCommander.Scripting.JavaClient.Tests
{
    public class JavaCompatibilityTests
    {
        [Fact]
        public void JavaTypesPackagesAndIndexServerNamesWork()
        {
            string dir = TestScripts.Folder("file.txt", "x");
            var host = new ExampleHost();
            // check joins every emulated call into one string so that one assertion covers them
            // all; path is a real file, and marker is the file the touch commands should create.
            JintRuntime runtime = TestScripts.Start(host,
                "a.js", @"function check(path, marker) {
    var map = new java.util.concurrent.ConcurrentHashMap();
    map.put('k', 2);
    java.lang.Runtime.getRuntime().exec(['touch', marker]);
    java.lang.Runtime.getRuntime().exec('touch ' + marker + '.line');
    var constants = Packages.de.elo.client.scripting.constants.CONSTANTS.DIALOG_ICON;
    return [new java.io.File(path).exists(), new java.io.File(path).lastModified() > 0, new java.io.File(path + '.no').lastModified(),
        java.lang.System.getProperty('sun.arch.data.model'), map.get('k'), map.get('none'), new java.lang.String('abc').length(), '' + new java.lang.Float(1.5),
        constants.QUESTION, de.elo.client.scripting.constants.CONSTANTS.DIALOG_ICON.EXCLAMATION,
        typeof Packages.de.elo.ix.client.IXConnection, new ClientInfo() !== null, typeof ixConnectAdmin,
        utils.getFileName(path), utils.getExtension(path), utils.getFileExtension(path)].join();
}
function connection() { return ixConnect; }
function info() { return clientInfo; }
function wrapper() { return ixWrapper; }");
            string marker = Path.Combine(dir, "marker");

            object result = runtime.CallFunction("check", Path.Combine(dir, "file.txt"), marker);

            // A missing file reports lastModified 0 and a missing map key leaves an empty slot;
            // utils.getExtension keeps the dot and getFileExtension drops it.
            Assert.Equal("true,true,0,64,2,,3,1.5,0,1,function,true,object,file.txt,.txt,txt", result);
            Assert.Same(host.IxConnection, runtime.CallFunction("connection"));
            Assert.Same(host.ClientInfo, runtime.CallFunction("info"));
            Assert.Same(host.IxWrapper, runtime.CallFunction("wrapper"));
            // The files may appear after exec returns, so the test polls up to 100 times 50 ms,
            // about five seconds, for both the array and the single-string forms.
            for (int i = 0; i < 100 && !(File.Exists(marker) && File.Exists(marker + ".line")); i++)
                Thread.Sleep(50);
            Assert.True(File.Exists(marker) && File.Exists(marker + ".line"));
        }

        [Fact]
        public void ARuntimeWithoutHostLeavesTheIndexServerNamesUndefined()
        {
            // With a null host, scripts still load without errors, the connection names stay
            // undefined and intrays is empty.
            var runtime = new JintRuntime(null, new[] { "function check() { return [typeof ixConnect, typeof ixConnectAdmin, intrays.length].join(); }" });

            Assert.Empty(runtime.CompileErrors);
            Assert.Equal("undefined,undefined,0", runtime.CallFunction("check"));
        }

        [Fact]
        public void LogAndConsoleGoToLog4net()
        {
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(appender);
            JintRuntime runtime = TestScripts.Start(
                "a.js", "function check() { log.debug('d'); log.info('i'); console.warn('w'); console.error('e'); console.log('l'); }");

            runtime.CallFunction("check");

            // Only events from the LogFacade logger count; console.log is expected at INFO, the
            // others at their own level, in call order.
            Assert.Equal(new[] { "DEBUG d", "INFO i", "WARN w", "ERROR e", "INFO l" },
                appender.GetEvents().Where(e => e.LoggerName == typeof(LogFacade).FullName).Select(e => e.Level + " " + e.RenderedMessage));
        }
    }
}
