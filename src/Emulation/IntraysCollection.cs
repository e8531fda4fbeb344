/*
 * Gives scripts an indexed, a named and an active view of the host's intrays. It asks the host
 * afresh on every access and wraps each hit in a new IntrayAdapter; a null host behaves as no
 * intrays.
 */
using ECMCommander.Interfaces;
using System.Linq;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class IntraysCollection
    {
        private readonly IJavaScriptHost m_host;

        public IntraysCollection(IJavaScriptHost host)
        {
            m_host = host;
        }

        public int length => GetPostboxes().Length;

        public IntrayAdapter this[int index]
        {
            get
            {
                IPostboxControl[] postboxes = GetPostboxes();
                // Out-of-range indexes, such as -1 or length, return null rather than throw.
                return index < 0 || index >= postboxes.Length ? null : new IntrayAdapter(postboxes[index]);
            }
        }

        public IntrayAdapter getActive()
        {
            // Prefers the first postbox that has a focused entry, then the first postbox of all,
            // and otherwise returns null.
            IPostboxControl postbox = GetPostboxes().FirstOrDefault(p => p.FocusedEntry != null) ?? GetPostboxes().FirstOrDefault();
            return postbox == null ? null : new IntrayAdapter(postbox);
        }

        public IntrayAdapter getByName(string name)
        {
            // Compares without regard to case against either the file name or the path.
            IPostboxControl postbox = GetPostboxes().FirstOrDefault(p =>
                string.Compare(p.FileName, name, true) == 0 || string.Compare(p.Path, name, true) == 0);
            return postbox == null ? null : new IntrayAdapter(postbox);
        }

        private IPostboxControl[] GetPostboxes()
        {
            return m_host?.Intrays ?? new IPostboxControl[0];
        }
    }
}
