/*
 * Maps string keys to objects, matching keys without regard to case under the current culture.
 */
using System;
using System.Collections.Generic;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class ObjectDictionary : Dictionary<string, object>
    {
        public ObjectDictionary()
            : base(StringComparer.CurrentCultureIgnoreCase)
        {
        }
    }
}
