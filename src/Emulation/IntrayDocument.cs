/*
 * Holds the file name, name and title of one postbox entry, copied from the entry when the wrapper
 * is built, and keeps the entry itself so delete can reach it.
 */
using ECMCommander.Interfaces;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class IntrayDocument
    {
        private readonly IPostboxEntry m_entry;

        /// <summary>
        /// Leaves the entry null, so delete does nothing; insertFile fills in the fields itself.
        /// </summary>
        public IntrayDocument()
        {
        }

        public IntrayDocument(IPostboxEntry entry)
        {
            m_entry = entry;
            if (entry != null)
            {
                fileName = entry.FileName;
                name = entry.Name;
                title = entry.Caption;
            }
        }

        public IPostboxEntry UnderlyingEntry => m_entry;

        public string fileName { get; set; }

        public string name { get; set; }

        public string title { get; set; }

        public string getFileName() => fileName;

        public string getName() => name;

        public string getTitle() => title;

        public void delete()
        {
            m_entry?.Delete();
        }
    }
}
