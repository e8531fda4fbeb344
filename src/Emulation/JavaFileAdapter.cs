/*
 * Wraps a path string, with null turned into an empty string, that scripts can test for existence
 * and ask for a last write time.
 */
using System;
using System.IO;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class JavaFileAdapter
    {
        public JavaFileAdapter(string path)
        {
            absolutePath = path ?? string.Empty;
            this.path = absolutePath;
        }

        public string absolutePath { get; }

        public string path { get; }

        public bool exists()
        {
            return File.Exists(absolutePath) || Directory.Exists(absolutePath);
        }

        public long lastModified()
        {
            // Milliseconds since the Unix epoch in UTC, so a write one second after the epoch
            // gives 1000; a missing path gives 0.
            return exists() ? new DateTimeOffset(File.GetLastWriteTimeUtc(absolutePath)).ToUnixTimeMilliseconds() : 0L;
        }
    }
}
