using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ECMCommander.Scripting.JavaClient.Example;
using Xunit;

// The dialogs and the log4net configuration are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ECMCommander.Scripting.JavaClient.Tests
{
    /// <summary>
    /// Writes files into a new scripts folder and starts it the way the example program does.
    /// </summary>
    internal static class TestScripts
    {
        /// <summary>Takes pairs of relative path and content.</summary>
        public static string Folder(params string[] namesAndContents)
        {
            string dir = Path.Combine(Path.GetTempPath(), "javaclient-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            for (int i = 0; i + 1 < namesAndContents.Length; i += 2)
            {
                string path = Path.Combine(dir, namesAndContents[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, namesAndContents[i + 1]);
            }

            return dir;
        }

        public static void WritePng(string path)
        {
            using (var bitmap = new Bitmap(2, 2))
                bitmap.Save(path, ImageFormat.Png);
        }

        public static JintRuntime Start(ExampleHost host, params string[] namesAndContents)
        {
            return host.Start(Program.LoadScripts(Folder(namesAndContents)));
        }

        public static JintRuntime Start(params string[] namesAndContents)
        {
            return Start(new ExampleHost(), namesAndContents);
        }
    }
}
