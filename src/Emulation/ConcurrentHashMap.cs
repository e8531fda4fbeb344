/*
 * Gives a concurrent object-to-object dictionary a get that returns null for a missing key instead
 * of throwing.
 */
using System.Collections.Concurrent;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class ConcurrentHashMap : ConcurrentDictionary<object, object>
    {
        public object get(object key)
        {
            return TryGetValue(key, out object value) ? value : null;
        }

        /// <summary>
        /// Overwrites any existing entry and returns the new value, not the one it replaced.
        /// </summary>
        public object put(object key, object value)
        {
            this[key] = value;
            return value;
        }
    }
}
