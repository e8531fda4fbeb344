/*
 * Prepares script files for a JintEngine and runs them on it. Compile first runs every script
 * named by an @requires line, then goes through the script line by line. It rewrites three Java
 * type names, compiles the library named by each //@include line, and records and drops
 * importPackage lines. The remaining text is stored as CompiledCode and executed. One name set is
 * shared across the recursive calls, so within a single top-level Compile each file runs at most
 * once, and cycles stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ECMCommander.Scripting.JavaClient
{
    public class JintCompiler
    {
        private readonly JintCache m_cache;
        /// <summary>
        /// Captures the dotted path after "Packages.", e.g. "importPackage(Packages.java.io)" gives
        /// "java.io".
        /// </summary>
        private static readonly Regex s_importPackageRegex = new Regex(@"importPackage\(\s*Packages\.([\w.]+)\s*\)", RegexOptions.Compiled);

        public JintCompiler(JintCache cache = null)
        {
            m_cache = cache;
        }

        public void Compile(JintFile script, JintEngine engine)
        {
            // A fresh set is made for each public call, so compiling a second script on the same
            // engine runs its shared libraries again.
            Compile(script, engine, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        private void Compile(JintFile script, JintEngine engine, HashSet<string> compiledFiles)
        {
            if (script == null || engine == null)
                return;

            // The key is the Name, or the ObjectId when there is no name, compared ignoring case.
            // A script with neither is not tracked and may run more than once.
            string scriptKey = !string.IsNullOrEmpty(script.Name) ? script.Name : script.ObjectId;
            if (!string.IsNullOrEmpty(scriptKey) && !compiledFiles.Add(scriptKey))
                return;

            CompileRequiredScripts(script, engine, compiledFiles);

            var sb = new StringBuilder();
            using (var reader = new StringReader(script.ScriptCode ?? string.Empty))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The rewrite runs before include and import detection, on every line,
                    // including comments and string literals.
                    line = RewriteJavaClientCompatibilityLine(line);
                    string trimmedLine = line.TrimStart();

                    if (trimmedLine.StartsWith("//@include", StringComparison.Ordinal))
                    {
                        // The included library runs on the engine right away. This script's own
                        // body runs only at the end, so every include runs first, wherever its
                        // line sits.
                        CompileInclude(script, engine, trimmedLine, compiledFiles);
                        continue;
                    }

                    string packagePath = TryExtractImportPackagePath(trimmedLine);
                    if (packagePath != null)
                    {
                        if (!script.ImportedPackages.Contains(packagePath, StringComparer.OrdinalIgnoreCase))
                            script.ImportedPackages.Add(packagePath);
                        continue;
                    }

                    sb.AppendLine(line);
                }
            }

            // CompiledCode is stored before execution, so it stays set even if Execute throws. The
            // exception itself propagates.
            script.CompiledCode = sb.ToString();
            engine.Execute(script.CompiledCode);
        }

        private static string RewriteJavaClientCompatibilityLine(string line)
        {
            // This is plain substring replacement, so "java.lang.StringBuilder" becomes
            // "JavaStringBuilder".
            return line
                .Replace("java.util.concurrent.ConcurrentHashMap", "ConcurrentHashMap")
                .Replace("java.lang.Float", "SingleInstance")
                .Replace("java.lang.String", "JavaString");
        }

        /// <summary>
        /// Returns null for lines that aren't imports. If the regex fails, the text between the
        /// first '(' and the last ')' is used, so "importPackage(java.io)" gives "java.io". Without
        /// a closing parenthesis the marker "(unrecognized)" is recorded instead.
        /// </summary>
        private static string TryExtractImportPackagePath(string trimmedLine)
        {
            if (!trimmedLine.StartsWith("importPackage(", StringComparison.Ordinal))
                return null;

            var match = s_importPackageRegex.Match(trimmedLine);
            if (match.Success)
                return match.Groups[1].Value;

            int start = trimmedLine.IndexOf('(');
            int end = trimmedLine.LastIndexOf(')');
            return start >= 0 && end > start
                       ? trimmedLine.Substring(start + 1, end - start - 1).Trim()
                       : "(unrecognized)";
        }

        private void CompileInclude(JintFile script, JintEngine engine, string line, HashSet<string> compiledFiles)
        {
            if (m_cache == null)
                return;

            string requestedName = line.Substring("//@include".Length).Trim();
            string[] candidates =
            {
                requestedName,
                requestedName + ".js"
            };

            // Only LibFiles is searched, matching the name as written or with ".js" added,
            // ignoring case. No "lib_" prefix is added, so "//@include lib_util" finds lib_util.js
            // but "//@include util" finds nothing.
            JintFile include = m_cache.LibFiles.FirstOrDefault(library =>
                candidates.Any(candidate => string.Compare(library.Name, candidate, true) == 0));

            // An include that isn't found is skipped without any error.
            if (include == null || script.IncludedFiles.Contains(include.Name))
                return;

            Compile(include, engine, compiledFiles);
            script.IncludedFiles.Add(include.Name);
        }

        private void CompileRequiredScripts(JintFile script, JintEngine engine, HashSet<string> compiledFiles)
        {
            if (m_cache == null || string.IsNullOrEmpty(script?.ScriptCode))
                return;

            foreach (string requiredName in GetRequiredNames(script.ScriptCode))
            {
                JintFile required = FindRequiredFile(requiredName, script);
                if (required == null || script.IncludedFiles.Contains(required.Name))
                    continue;

                Compile(required, engine, compiledFiles);
                // The name is recorded only after the required file has compiled, so a failure
                // leaves it unrecorded.
                script.IncludedFiles.Add(required.Name);
            }
        }

        private JintFile FindRequiredFile(string requiredName, JintFile currentScript)
        {
            if (string.IsNullOrEmpty(requiredName))
                return null;

            string[] candidates = BuildRequiredCandidates(requiredName);
            // Libraries are searched before ordinary scripts, the requesting script itself is
            // excluded, and the first file matching any candidate wins.
            return m_cache.LibFiles.Concat(m_cache.Codes)
                .Where(file => !ReferenceEquals(file, currentScript))
                .FirstOrDefault(file => candidates.Any(candidate => IsScriptNameMatch(file.Name, candidate)));
        }

        private static string[] BuildRequiredCandidates(string requiredName)
        {
            // Example: "a.b.C" gives "a.b.C", "a.b.C.js", "lib_a.b.C", "lib_a.b.C.js", "a/b/C.js"
            // and "a\b\C.js".
            var candidates = new List<string>
            {
                requiredName,
                requiredName + ".js",
                "lib_" + requiredName,
                "lib_" + requiredName + ".js",
                requiredName.Replace('.', '/') + ".js",
                requiredName.Replace('.', '\\') + ".js"
            };

            // For this one name, files named sol.Config (with or without ".js" and "lib_") also
            // count as matches.
            if (string.Equals(requiredName, "sol.common.Config", StringComparison.OrdinalIgnoreCase))
            {
                candidates.Add("sol.Config");
                candidates.Add("sol.Config.js");
                candidates.Add("lib_sol.Config");
                candidates.Add("lib_sol.Config.js");
            }

            return candidates.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// Three tests, any one of which matches: the full names are equal, the file names are
        /// equal, or the names are equal once the extension and any "lib_" prefix are removed. Path
        /// candidates therefore reduce to their last segment, so "a/b/C.js" matches a file named
        /// "C.js" or "lib_C.js".
        /// </summary>
        private static bool IsScriptNameMatch(string scriptName, string candidate)
        {
            if (string.IsNullOrEmpty(scriptName) || string.IsNullOrEmpty(candidate))
                return false;

            string name = Path.GetFileName(scriptName);
            string requested = Path.GetFileName(candidate);
            string nameWithoutExtension = StripLibraryPrefix(Path.GetFileNameWithoutExtension(name));
            string requestedWithoutExtension = StripLibraryPrefix(Path.GetFileNameWithoutExtension(requested));

            return string.Equals(scriptName, candidate, StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, requested, StringComparison.OrdinalIgnoreCase)
                || string.Equals(nameWithoutExtension, requestedWithoutExtension, StringComparison.OrdinalIgnoreCase);
        }

        private static string StripLibraryPrefix(string name)
        {
            return !string.IsNullOrEmpty(name) && name.StartsWith("lib_", StringComparison.OrdinalIgnoreCase)
                       ? name.Substring(4)
                       : name;
        }

        private static IEnumerable<string> GetRequiredNames(string code)
        {
            using (var reader = new StringReader(code ?? string.Empty))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int index = line.IndexOf("@requires", StringComparison.Ordinal);
                    if (index < 0)
                        continue;

                    string value = line.Substring(index + "@requires".Length).Trim();
                    if (value.StartsWith("{", StringComparison.Ordinal))
                        continue;

                    int end = value.IndexOfAny(new[] { ' ', '\t', '\r', '\n', '*', '/' });
                    if (end >= 0)
                        value = value.Substring(0, end);

                    value = value.Trim();
                    if (!string.IsNullOrEmpty(value))
                        yield return value;
                }
            }
        }
    }
}
