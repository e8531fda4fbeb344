/*
 * Exposes path and text helpers to scripts. Each argument is turned into a string with ToString
 * before use, and path helpers go through System.IO.Path. getText looks keys up in an optional
 * JintCache and falls back to the key itself.
 */
using System.IO;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    /// <summary>Java 'Utils' global. Text and file helpers.</summary>
    public class UtilsAdapter
    {
        private readonly JintCache m_cache;

        public UtilsAdapter()
            : this(null)
        {
        }

        public UtilsAdapter(JintCache cache)
        {
            m_cache = cache;
        }

        public string getFileName(object path)
        {
            return Path.GetFileName(ToText(path));
        }

        public string getExtension(object path)
        {
            return Path.GetExtension(ToText(path));
        }

        public string getFileExtension(object file)
        {
            // Path.GetExtension keeps the leading dot, so "a.txt" gives ".txt" and this returns
            // "txt"; a null path gives an empty string.
            return (getExtension(file) ?? string.Empty).TrimStart('.');
        }

        /// <summary>Translates an ELO bundle key. Resolution order: raw key, then qualified bundle.key.</summary>
        public string getText(object bundle, object key)
        {
            string bundleName = ToText(bundle);
            string keyName = ToText(key);
            if (m_cache == null)
                return keyName ?? string.Empty;

            string hit = m_cache.Translate(keyName);
            // A result that differs from the key is used at once; only an unchanged key leads on
            // to the qualified lookup, e.g. bundle "x" with key "y" tries "x.y".
            if (!string.Equals(hit, keyName, System.StringComparison.Ordinal))
                return hit;

            if (!string.IsNullOrEmpty(bundleName) && !string.IsNullOrEmpty(keyName))
                return m_cache.Translate(bundleName + "." + keyName);

            return keyName ?? string.Empty;
        }

        private static string ToText(object value)
        {
            return value == null ? null : value.ToString();
        }
    }
}
