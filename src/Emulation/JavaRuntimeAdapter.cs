/*
 * Starts a process through the shell, either from a command line or from an array whose first
 * element is the program, quoting the later elements as needed.
 */
using Jint.Native;
using System;
using System.Diagnostics;
using System.Linq;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class JavaRuntimeAdapter
    {
        public void exec(object command)
        {
            // A command line is split at whitespace into the program and its arguments.
            if (command is string execString)
                command = execString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

            // Any other input type, and an empty array, do nothing.
            if (command is object[] parts && parts.Length > 0)
            {
                string fileName = parts[0]?.ToString();
                string arguments = string.Join(" ", parts.Skip(1).Select(QuoteArgument));
                Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = true });
            }
        }

        private static string QuoteArgument(object argument)
        {
            string text = argument?.ToString() ?? string.Empty;
            // Text with no space, tab or quote passes through unchanged; anything else is wrapped
            // in quotes with inner quotes escaped, so say "hi" becomes "say \"hi\"" and an empty
            // value becomes a pair of quotes.
            if (text.Length > 0 && text.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return text;

            return "\"" + text.Replace("\"", "\\\"") + "\"";
        }
    }
}
