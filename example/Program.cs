/*
 * Runs a console loop over a scripts runtime so scripts can be tried by hand. Main passes the
 * folder argument to LoadScripts, which builds a JintCache of scripts, text resources and assets.
 * It then passes that cache to an ExampleHost made from any further folders and gets back the
 * JintRuntime the host started. Each line read from standard input then drives the host (print or
 * click the ribbon) or the runtime (run text, fire an event, list cookies) until input ends.
 */
using System;
using System.IO;
using System.Linq;
using ECMCommander.Interfaces;
using Jint.Runtime;
using log4net.Config;

namespace ECMCommander.Scripting.JavaClient.Example
{
    /// <summary>
    /// Loads a scripts folder the way the host program does, then runs commands read from standard
    /// input, one a line.
    /// </summary>
    public static class Program
    {
        private const string USAGE = "commands: ribbon | click ID | run TEXT | event NAME [ARG...] | cookies";

        public static int Main(string[] args)
        {
            // Without a scripts folder nothing can start, so it prints usage and exits with 2;
            // every argument after the first goes to the host as an inbox folder.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: JavaClientExample SCRIPTS_DIR [INBOX_DIR...]");
                return 2;
            }

            // Sets up log4net's basic console logging before any script loads, so scripts' log and
            // console output is visible.
            BasicConfigurator.Configure();
            var host = new ExampleHost(args.Skip(1).ToArray());
            // A script that fails to load is only listed below; the runtime still starts with the
            // others.
            JintRuntime runtime = host.Start(LoadScripts(args[0]));
            foreach (JintCompileError error in runtime.CompileErrors)
                Console.WriteLine("compile error: {0} {1} {2}:{3} {4}", error.ScriptName, error.Category, error.Line, error.Column, error.Message);
            PrintRibbon(host.Ribbon);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string command = words.Length > 0 ? words[0] : string.Empty;
                // rest is the trimmed line after the command word, inner spaces kept: for "run
                // add(2, 3)" words is run, add(2, and 3), while rest is add(2, 3). A blank line
                // gives an empty command and falls through to the usage text.
                string rest = line.Trim().Substring(command.Length).Trim();
                try
                {
                    // click and event check words.Length because they index words; event passes
                    // its extra words as strings, and a null result prints as null.
                    if (command == "ribbon")
                        PrintRibbon(host.Ribbon);
                    else if (command == "click" && words.Length == 2)
                        Console.WriteLine(host.Click(words[1]) ? "clicked " + words[1] : "no button " + words[1]);
                    else if (command == "run" && rest.Length > 0)
                        Console.WriteLine(runtime.RunScript(rest));
                    else if (command == "event" && words.Length >= 2)
                        Console.WriteLine(runtime.FireEvent(words[1], words.Skip(2).ToArray<object>()) ?? "null");
                    else if (command == "cookies")
                        foreach (var cookie in runtime.Cookies)
                            Console.WriteLine(cookie.Key + "=" + cookie.Value);
                    else
                        Console.WriteLine(USAGE);
                }
                catch (Exception ex)
                {
                    // The host keeps running after a script's error; so does the example. A thrown
                    // script value leaves Message empty, so its text is printed instead.
                    string message = (ex as JavaScriptException)?.Error.ToString() ?? ex.Message;
                    Console.WriteLine("script error: " + message.Replace(Environment.NewLine, " "));
                }
            }

            return 0;
        }

        /// <summary>
        /// Loads the scripts below the folder and registers every other file by its path relative
        /// to it: *.properties as text resources, anything else as assets.
        /// </summary>
        public static JintCache LoadScripts(string scriptsDir)
        {
            // The full path makes the prefix length below match the paths GetFiles returns, so
            // cutting it off leaves a name relative to the folder.
            scriptsDir = Path.GetFullPath(scriptsDir);
            JintCache cache = JintCache.FromDirectory(scriptsDir);
            // A missing folder returns just what FromDirectory gave, with no texts or assets
            // added.
            if (!Directory.Exists(scriptsDir))
                return cache;

            foreach (string file in Directory.GetFiles(scriptsDir, "*", SearchOption.AllDirectories))
            {
                // For folder scripts and file scripts\img\icon.png the name is img\icon.png;
                // TrimStart removes the separator left after the prefix.
                string name = file.Substring(scriptsDir.Length).TrimStart(Path.DirectorySeparatorChar);
                // .js files are skipped because FromDirectory already took them as scripts;
                // extensions match in any case.
                if (name.EndsWith(".properties", StringComparison.OrdinalIgnoreCase))
                    cache.AddTextResource(name, File.ReadAllText(file));
                else if (!name.EndsWith(".js", StringComparison.OrdinalIgnoreCase))
                    cache.AddAsset(name, file);
            }

            return cache;
        }

        /// <summary>
        /// Prints tabs, their groups (shown as bands) and their buttons in order, indented by
        /// depth; image only tells whether a small image is set.
        /// </summary>
        private static void PrintRibbon(IRibbon ribbon)
        {
            foreach (IRibbonTab tab in ribbon.Tabs)
            {
                Console.WriteLine("tab {0} \"{1}\"", tab.Name, tab.Caption);
                foreach (IRibbonGroup group in tab.Groups)
                {
                    Console.WriteLine("  band {0} \"{1}\"", group.Name, group.Caption);
                    foreach (IRibbonButton button in group.Buttons)
                        Console.WriteLine("    button {0} \"{1}\" tooltip=\"{2}\" visible={3} image={4}",
                            button.Name, button.Caption, button.Tooltip, button.Visible, button.SmallImage != null ? "yes" : "no");
                }
            }
        }
    }
}
