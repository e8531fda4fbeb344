/*
 * Keeps the script sources, assets and text resources that scripts use. FromDirectory loads every
 * .js file under a folder and sorts it into libraries or ordinary scripts by a "lib_" name prefix.
 * Assets and text resources are each stored under three keys, so lookups can use a full name, a
 * file name or a bare base name. Text resources are also parsed as key/value properties and merged
 * into one translation table. GetCompiler hands the cache to a JintCompiler, which searches
 * LibFiles for //@include lines and both file lists for @requires names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace ECMCommander.Scripting.JavaClient
{
    public class JintCache
    {
        /// <summary>
        /// Filled by FromDirectory with files whose names start with "lib_"; includes are searched
        /// only here, and required names are searched here before Codes.
        /// </summary>
        private readonly List<JintFile> m_libFiles = new List<JintFile>();
        private readonly List<JintFile> m_scriptFiles = new List<JintFile>();
        private readonly List<string> m_unresolvedJava = new List<string>();
        /// <summary>
        /// Keys compare case-insensitively, and each asset takes up to three keys, so a later asset
        /// with the same file name or base name replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, string> m_assets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> m_textResources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Merged across all text resources, so for a duplicate key the resource added last wins.
        /// </summary>
        private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public List<JintFile> Codes
        {
            get { return m_scriptFiles; }
        }

        public List<JintFile> LibFiles
        {
            get { return m_libFiles; }
        }

        public List<string> UnresolvedJava
        {
            get { return m_unresolvedJava; }
        }

        public IDictionary<string, string> Assets
        {
            get { return m_assets; }
        }

        public IDictionary<string, string> TextResources
        {
            get { return m_textResources; }
        }

        public IDictionary<string, string> Translations
        {
            get { return m_translations; }
        }

        /// <summary>
        /// A null, empty or missing path gives an empty cache rather than an error. Subfolders are
        /// searched too, but only the bare file name is kept, so two same-named files in different
        /// folders both end up in a list and the compiler's lookups take the first one.
        /// </summary>
        public static JintCache FromDirectory(string dirPath)
        {
            var cache = new JintCache();
            if (string.IsNullOrEmpty(dirPath) || !Directory.Exists(dirPath))
                return cache;

            foreach (string file in Directory.GetFiles(dirPath, "*.js", SearchOption.AllDirectories))
            {
                var item = new JintFile
                {
                    Name = Path.GetFileName(file),
                    ScriptCode = File.ReadAllText(file, Encoding.UTF8)
                };
                // The prefix test ignores case, so "Lib_Util.js" counts as a library.
                if (item.Name.ToLowerInvariant().StartsWith("lib_"))
                    cache.LibFiles.Add(item);
                else
                    cache.Codes.Add(item);
            }

            return cache;
        }

        /// <summary>
        /// Example: name "icons/save.png" is stored under "icons/save.png", "save.png" and "save",
        /// all pointing to the same local path.
        /// </summary>
        public void AddAsset(string name, string localPath)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(localPath))
                return;

            m_assets[name] = localPath;
            m_assets[Path.GetFileName(name)] = localPath;
            m_assets[Path.GetFileNameWithoutExtension(name)] = localPath;
        }

        public void AddTextResource(string name, string text)
        {
            if (string.IsNullOrEmpty(name))
                return;

            // A null text is still registered, as an empty string, so the name resolves even
            // though it adds no translations.
            text = text ?? string.Empty;
            m_textResources[name] = text;
            m_textResources[Path.GetFileName(name)] = text;
            m_textResources[Path.GetFileNameWithoutExtension(name)] = text;

            foreach (var prop in ParseProperties(text))
                m_translations[prop.Key] = prop.Value;
        }

        /// <summary>
        /// A missing entry, or a null or empty key, returns the key itself, so callers always get
        /// something to display.
        /// </summary>
        public string Translate(string key)
        {
            if (string.IsNullOrEmpty(key))
                return key;

            string value;
            return m_translations.TryGetValue(key, out value) ? value : key;
        }

        /// <summary>
        /// Lookups run in this order: the exact name, its file name, its base name, then the name
        /// and the base name with .png, .bmp, .svg or .ico appended. The first hit wins, and null
        /// means nothing matched.
        /// </summary>
        public string ResolveAssetPath(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            string fullPath;
            if (m_assets.TryGetValue(name, out fullPath))
                return fullPath;

            string fileName = Path.GetFileName(name);
            if (!string.IsNullOrEmpty(fileName) && m_assets.TryGetValue(fileName, out fullPath))
                return fullPath;

            string baseName = Path.GetFileNameWithoutExtension(name);
            if (!string.IsNullOrEmpty(baseName) && m_assets.TryGetValue(baseName, out fullPath))
                return fullPath;

            string[] candidates = { name + ".png", name + ".bmp", name + ".svg", name + ".ico", baseName + ".png", baseName + ".bmp", baseName + ".svg", baseName + ".ico" };
            // Select runs lazily, so lookups stop at the first candidate that yields a non-empty
            // path.
            return candidates.Where(candidate => !string.IsNullOrEmpty(candidate)).Select(candidate =>
            {
                string candidatePath;
                return m_assets.TryGetValue(candidate, out candidatePath) ? candidatePath : null;
            }).FirstOrDefault(path => !string.IsNullOrEmpty(path));
        }

        /// <summary>
        /// Returns null when the path can't be resolved, when the file is gone, or for .svg files,
        /// which this method does not load.
        /// </summary>
        public Image ResolveImage(string name)
        {
            string path = ResolveAssetPath(name);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            string extension = Path.GetExtension(path);
            if (string.Equals(extension, ".svg", StringComparison.OrdinalIgnoreCase))
                return null;

            // Image.FromFile keeps the file locked until the image is disposed. Copying it into a
            // new Bitmap lets the file be released, and the caller owns the returned copy. An
            // unreadable image file still throws.
            using (Image image = Image.FromFile(path))
            {
                return new Bitmap(image);
            }
        }

        public JintCompiler GetCompiler()
        {
            return new JintCompiler(this);
        }

        /// <summary>
        /// Reads Java-style properties text. Lines whose raw text ends in an unescaped backslash
        /// are joined with the next line, and lines starting with # or ! are comments. For a
        /// duplicate key the last line wins.
        /// </summary>
        private static IDictionary<string, string> ParseProperties(string text)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var reader = new StringReader(text ?? string.Empty))
            {
                var logical = new StringBuilder();
                string raw;
                while ((raw = reader.ReadLine()) != null)
                {
                    if (EndsWithContinuation(raw))
                    {
                        // Only the trailing backslash is dropped. The next line is appended as it
                        // is, so its leading spaces stay inside the joined value.
                        logical.Append(raw.Substring(0, raw.Length - 1));
                        continue;
                    }

                    if (logical.Length > 0)
                    {
                        logical.Append(raw);
                        raw = logical.ToString();
                        logical.Clear();
                    }

                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("!"))
                        continue;

                    int separator = FindPropertySeparator(line);
                    // -1 means the line has no separator, as in a bare "flag", and 0 means the key
                    // is empty, as in "=x". Both lines are skipped.
                    if (separator <= 0)
                        continue;

                    string key = line.Substring(0, separator).Trim();
                    string value = line.Substring(separator + 1).Trim();
                    // After a whitespace separator one '=' or ':' is skipped too, as in "key = value".
                    if (char.IsWhiteSpace(line[separator]) && (value.StartsWith("=") || value.StartsWith(":")))
                        value = value.Substring(1).Trim();
                    // Escapes are resolved only after splitting, so "a\=b=c" gives key "a=b" and
                    // value "c".
                    result[UnescapeProperty(key)] = UnescapeProperty(value);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the index of the first '=', ':' or whitespace that isn't escaped. Example: in
        /// "a\:b:c" the ':' at index 2 is escaped, so 4 is returned. A backslash escapes only the
        /// one character after it, so "\\" clears the escape again.
        /// </summary>
        private static int FindPropertySeparator(string line)
        {
            bool escaped = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (!escaped && (c == '=' || c == ':'))
                    return i;
                if (!escaped && char.IsWhiteSpace(c))
                    return i;
                escaped = !escaped && c == '\\';
            }

            return -1;
        }

        /// <summary>
        /// Counts the backslashes at the end of the line. "abc\" (one) continues the line, but
        /// "abc\\" (two) is an escaped backslash and does not.
        /// </summary>
        private static bool EndsWithContinuation(string line)
        {
            int slashCount = 0;
            for (int i = line.Length - 1; i >= 0 && line[i] == '\\'; i--)
                slashCount++;
            return (slashCount % 2) == 1;
        }

        private static string UnescapeProperty(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOf('\\') < 0)
                return value;

            var sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // A lone backslash at the very end is kept as it is.
                if (c != '\\' || i + 1 >= value.Length)
                {
                    sb.Append(c);
                    continue;
                }

                char next = value[++i];
                switch (next)
                {
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (i + 4 < value.Length)
                        {
                            string hex = value.Substring(i + 1, 4);
                            int code;
                            if (int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out code))
                            {
                                sb.Append((char)code);
                                i += 4;
                            }
                        }
                        break;
                    default:
                        // Any other escaped character is copied literally, so "\\" gives one
                        // backslash and "\=" gives '='.
                        sb.Append(next);
                        break;
                }
            }

            return sb.ToString();
        }

    }
}
