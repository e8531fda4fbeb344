/*
 * Wraps a string dictionary whose keys match without regard to case under the current culture, so
 * get("ID") finds an entry put as "id"; get returns null when the key is absent.
 */
using System;
using System.Collections.Generic;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class CookieDictionary : Dictionary<string, string>
    {
        public CookieDictionary()
            : base(StringComparer.CurrentCultureIgnoreCase)
        {
        }

        public string get(string key)
        {
            return TryGetValue(key, out string value) ? value : null;
        }

        public void put(string key, string value)
        {
            this[key] = value;
        }
    }
}
