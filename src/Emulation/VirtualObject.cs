using System;
using System.Collections.Generic;
using System.Dynamic;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class VirtualObject : DynamicObject
    {
        /// <summary>
        /// Internally members are stored in a dictionary so they can be reached from C# code (via
        /// the DynamicObject binder) as well as from inside Jint (via the string indexer).
        /// </summary>
        private readonly Dictionary<string, object> m_members = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Splits the path on dots and creates intermediate objects, so "a.b.c" sets c on a.b.
        /// </summary>
        public void AddPropertyPath(string path, object value)
        {
            // A null path becomes an empty string, which stores the value under the empty name.
            string[] parts = (path ?? string.Empty).Split('.');
            VirtualObject current = this;

            for (int i = 0; i < parts.Length; i++)
            {
                bool isLast = i == parts.Length - 1;
                if (isLast)
                {
                    current.m_members[parts[i]] = value;
                }
                else
                {
                    object child;
                    // A non-VirtualObject value on the way is replaced by a new child, discarding
                    // that value.
                    if (!current.m_members.TryGetValue(parts[i], out child) || !(child is VirtualObject))
                    {
                        child = new VirtualObject();
                        current.m_members[parts[i]] = child;
                    }

                    current = (VirtualObject)child;
                }
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Returning false for an unknown name makes the dynamic binder report a missing member
            // instead of null.
            return m_members.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            m_members[binder.Name] = value;
            return true;
        }

        /// <summary>
        /// Jint reads and writes a member by name through this indexer, so scripts can write
        /// Packages.de.elo as property access.
        /// </summary>
        public object this[string name]
        {
            get { return get(name); }
            set { put(name, value); }
        }

        /// <summary>Returns the member with the given name, or null when there is none.</summary>
        public object get(string name)
        {
            object value;
            return m_members.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Stores a member under the given name.</summary>
        public void put(string name, object value)
        {
            m_members[name] = value;
        }
    }
}
